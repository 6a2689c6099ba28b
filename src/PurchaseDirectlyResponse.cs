/*
 * On success, reads the coin, scrap, skin shard and gem balances from slots 0 to 3 and copies them
 * onto the local player when one exists. Other error codes leave the player and the fields
 * untouched.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseDirectlyResponse : SGSFBaseResponse
{
public int userCoin;
public int userScrap;
public int userSkinShard;
public int userGem;

public PurchaseDirectlyResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS)
{
this.userCoin = body.GetInt(0);
this.userScrap = body.GetInt(1);
this.userSkinShard = body.GetInt(2);
this.userGem = body.GetInt(3);
if(Singleton<SGPlayersManager>.Instance.PlayerMe != null)
{
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = this.userCoin;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = this.userScrap;
// The skin shard balance is stored in the player's CraftSkin property.
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin = this.userSkinShard;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = this.userGem;
}
}
}
}
