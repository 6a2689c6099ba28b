/*
 * Handles a successful membership purchase. It reads the balances, the package contents, two
 * timestamps and the level data from slots 0 to 12, then copies the balances, timestamps and level
 * data onto the local player when one exists. The package amounts stay on this object for callers
 * to read.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseMembershipResponse : SGSFBaseResponse
{
public int userGem;
public int userCoin;
public int userSkinShard;
public int userScrap;
public long userMembershipExpired;
public long userPurchaseAt;

//package detail
public int gemPurchase;
public int coinPurchase;
public int skiShardPurchase;
public int scrapPurchase;
public int userLevel, userExp;
public int userLootLevelUp;

public PurchaseMembershipResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if (this.ErrorCode == SGSFErrorCode.SUCCESS) {
this.userGem = body.GetInt (0);
this.userCoin = body.GetInt (1);
this.userSkinShard = body.GetInt (2);
this.userScrap = body.GetInt (3);

// Slots 4 to 7 give what the package granted. They are not copied to the player.
this.gemPurchase = body.GetInt (4);
this.coinPurchase = body.GetInt (5);
this.skiShardPurchase = body.GetInt (6);
this.scrapPurchase = body.GetInt (7);

// Slots 8 and 9 are read as longs, unlike every other slot.
this.userMembershipExpired = body.GetLong (8);
this.userPurchaseAt = body.GetLong (9);

this.userLevel = body.GetInt (10);
this.userExp = body.GetInt (11);
this.userLootLevelUp = body.GetInt (12);
if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = this.userGem;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = this.userCoin;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin = this.userSkinShard;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = this.userScrap;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MembershipExpried = this.userMembershipExpired;
// The purchase time goes into BuyBoostItemAt. IsMembership is set true on every successful reply,
// whatever the expiry value is.
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt = this.userPurchaseAt;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembership = true;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level = this.userLevel;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp = this.userExp;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp = this.userLootLevelUp;
}
}
}
}
