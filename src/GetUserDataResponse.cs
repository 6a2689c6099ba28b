/*
 * Reads the player's nickname and a data object and loads both onto the local player. Read parses
 * the body whatever ErrorCode holds, and it does not null-check the manager or the player.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class GetUserDataResponse : SGSFBaseResponse {

    public string nickname;
    public ISFSObject userdata;

	public GetUserDataResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        nickname = body.GetUtfString(0);
        userdata = body.GetSFSObject(1);
        Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname = nickname;
        Singleton<SGPlayersManager>.Instance.PlayerMe.SetUserDataFromLogin(userdata, null);        
	}

	public override string ToString ()
	{
		return string.Format ("[GetUserDataResponse: error={0}]",ErrorCode);
	}
	
}
