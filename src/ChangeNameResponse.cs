/*
 * Reads the reply to a name change: on success it keeps the gem total and the new nickname from
 * positions 0 and 1 on this object, without updating the local player.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class ChangeNameResponse : SGSFBaseResponse {

    public int userGem;
    public string userNickName;

	public ChangeNameResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userGem = body.GetInt(0);
            userNickName = body.GetUtfString(1);
        }            
    }
	
}
