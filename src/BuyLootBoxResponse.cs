/*
 * Reads the reply to a loot box purchase and updates the local player. On success, Read takes
 * currency and box counts as ints at positions 0 to 5, an open flag at 6, and two timestamps as
 * longs at 7 and 8. Currencies and box counts are copied when the manager and player exist, and
 * the timestamps are copied only when non-zero. An analytics event records the box type whether or
 * not a player was found.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;

public class BuyLootBoxResponse : SGSFBaseResponse {

    public int userCoin;
    public int userGem;
    public int userLootCommon;
    public int userLootLevel;
    public int userLootRare;
    public int lootType;
    public bool openLoot;
    public long timeResetFreeLootBox;
    public long getFreeAt;

    public BuyLootBoxResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userCoin = body.GetInt(0);
            userGem = body.GetInt(1);
            userLootCommon = body.GetInt(2);
            userLootLevel = body.GetInt(3);
            userLootRare = body.GetInt(4);
            lootType = body.GetInt(5);
            // openLoot is stored on this object only; nothing below reads it.
            openLoot = body.GetBool(6);
            timeResetFreeLootBox = body.GetLong(7);
            getFreeAt = body.GetLong(8);
            if(Singleton<SGPlayersManager>.Instance !=null)
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = userCoin;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon = userLootCommon;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp = userLootLevel;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare = userLootRare;
                    // A zero value is skipped, so the player's stored reset time is replaced only
                    // by a non-zero one.
                    if(timeResetFreeLootBox != 0)
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox = timeResetFreeLootBox;
                    }
                    // The same rule applies here: a getFreeAt of 0 keeps the player's current
                    // BuyBoostItemAt.
                    if(getFreeAt != 0)
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt = getFreeAt;
                    }
                }
            // lootType is cast back to LootBoxType so the event logs the enum name, not the raw
            // int.
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.BUY_CUBE.ToString(), OverloadAnalytics.Param.BuyCube.TYPE.ToString(), ((LootBoxType)lootType).ToString());
        }
            
	}

	public override string ToString ()
	{
		return string.Format ("[BuyLootBoxResponse: error={0}]",ErrorCode);
	}
	
}
