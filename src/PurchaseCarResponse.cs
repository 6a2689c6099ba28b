/*
 * On a successful car purchase, dumps the body to the log and reads the gem and coin balances and
 * a car id string. All three are written onto the local player only when both the manager and the
 * player exist.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;

public class PurchaseCarResponse : SGSFBaseResponse
{
public int userGem;
public int userCoin;
public string strCarID;

public PurchaseCarResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS)
{
Debug.Log (body.GetDump ());
this.userGem = body.GetInt(0);
this.userCoin = body.GetInt(1);
this.strCarID = body.GetUtfString(2);

// If the player is missing, the parsed fields stay on this object only.
if(Singleton<SGPlayersManager>.Instance!= null && Singleton<SGPlayersManager>.Instance.PlayerMe != null)
{
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = this.userGem;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = this.userCoin;
Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID = this.strCarID;
}
}
}
}
