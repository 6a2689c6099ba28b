/*
 * Reads a user's stats on success: the userFbId string at position 0, experience and six match
 * counters as ints at 1 to 7, and a nested array at 8. The values stay on this object, and nothing
 * is written to the local player.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class GetUserInfoResponse : SGSFBaseResponse {

    public string userFbId;
    public int userExp;
    public int userCountKill;
    public int userCountDead;
    public int userCountAssist;
    public int userKillStreak;
    public int userCountMatchesPlayed;
    public int userCountMatchesWin;
    public ISFSArray userMostCharacterPlayed;

    public GetUserInfoResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body)
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userFbId = body.GetUtfString(0);
            userExp = body.GetInt(1);
            userCountKill = body.GetInt(2);
            userCountDead = body.GetInt(3);
            userCountAssist = body.GetInt(4);
            userKillStreak = body.GetInt(5);
            userCountMatchesPlayed = body.GetInt(6);
            userCountMatchesWin = body.GetInt(7);
            userMostCharacterPlayed = body.GetSFSArray(8);
        }            
	}
	
}
