/*
 * On a successful purchase, reads the gem balance from slot 0 and the coin balance from slot 1,
 * then copies both onto the local player.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseResponse : SGSFBaseResponse
{
public int userGem;
public int userCoin;

public PurchaseResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS)
{
userGem = body.GetInt(0);
userCoin = body.GetInt(1);
// With no local player, the balances are kept on this object only.
if(Singleton<SGPlayersManager>.Instance.PlayerMe != null)
{
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = this.userGem;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = this.userCoin;
}
}
}

public override string ToString()
{
return string.Format ("[PurchaseResponse: error={0}]", ErrorCode);
}
}
