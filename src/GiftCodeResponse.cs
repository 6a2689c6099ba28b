/*
 * Reads the reply to a gift code redemption and applies its new totals to the local player and the
 * garage UI. On success, Read takes 24 positional values: new totals and boost expiry times,
 * reward amounts, a title and message, and a timestamp. Totals overwrite the player's properties,
 * and boost expiries only move later. The boost countdown timers and garage icons are then
 * refreshed to match.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class GiftCodeResponse : SGSFBaseResponse {

    public int typeAccess;
    public int userCoin;
    public int userGem;
    public int userScrap;
    public int userCraftSkin;
    public int userNumLootCommon;
    public int userNumLootRare;
    public int userNumBoostExpMatch;
    public int userNumBoostCoinMatch;
    public long userExpExpiredDate;
    public long userCoinExpiredDate;

    /// <summary>
    /// These reward amounts at positions 11 to 20 are only stored on this object; the player
    /// receives the totals above, not these amounts.
    /// </summary>
    public int coinReward;
    public int gemReward;
    public int scrapReward;
    public int craftSkinReward;
    public int lootCommonReward;
    public int lootRareReward;
    public int boostExpMatchReward;
    public int boostCoinMatchReward;
    public int expExpiredReward;
    public int coinExpireReward;
    public string title;
    public string message;
    public long userGetGiftAt;

    public GiftCodeResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            typeAccess = body.GetInt(0);
            userCoin = body.GetInt(1);
            userGem = body.GetInt(2);
            userScrap = body.GetInt(3);
            userCraftSkin = body.GetInt(4);
            userNumLootCommon = body.GetInt(5);
            userNumLootRare = body.GetInt(6);
            userNumBoostExpMatch = body.GetInt(7);
            userNumBoostCoinMatch = body.GetInt(8);
            userExpExpiredDate = body.GetLong(9);
            userCoinExpiredDate = body.GetLong(10);
            coinReward = body.GetInt(11);
            gemReward = body.GetInt(12);
            scrapReward = body.GetInt(13);
            craftSkinReward = body.GetInt(14);
            lootCommonReward = body.GetInt(15);
            lootRareReward = body.GetInt(16);
            boostExpMatchReward = body.GetInt(17);
            boostCoinMatchReward = body.GetInt(18);
            expExpiredReward = body.GetInt(19);
            coinExpireReward = body.GetInt(20);
            title = body.GetUtfString(21);
            message = body.GetUtfString(22);
            userGetGiftAt = body.GetLong(23);

            // Past this check the code also needs CountDownExpiredItemUI.instance,
            // GlobalTimer.Instance and the GarageSceneController instance to be set.
            if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = userCoin;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = userScrap;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin = userCraftSkin;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon = userNumLootCommon;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare = userNumLootRare;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch = userNumBoostExpMatch;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch = userNumBoostCoinMatch;
                // BuyBoostItemAt is set before the expiry checks because the remaining-time sums
                // below subtract it.
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt = userGetGiftAt;
                CountDownExpiredItemUI.instance.UpdateExpMatch();
                CountDownExpiredItemUI.instance.UpdateCoinMatch();
                // An expiry is only raised, never shortened: if the stored exp expiry is already
                // at or past the gift's value, nothing changes here.
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp < userExpExpiredDate)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp = userExpExpiredDate;
                    // Remaining time is the expiry minus the gift timestamp; for example an expiry
                    // of 1000 and a timestamp of 400 give 600. It is passed with the timer's
                    // current coin remainder, so only the exp countdown changes.
                    var remainBoostExp = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt;
                    GlobalTimer.Instance.SetCountDownBoostItemByHour(remainBoostExp, GlobalTimer.Instance.SecRemainBoostCoinByHour);
                    CountDownExpiredItemUI.instance.UpdateExpriedExpTime();
                }
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin < userCoinExpiredDate)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin = userCoinExpiredDate;
                    var remainBoostCoin = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt;
                    // This mirrors the exp branch: the coin countdown gets the new remainder while
                    // the exp argument keeps the timer's current value.
                    GlobalTimer.Instance.SetCountDownBoostItemByHour(GlobalTimer.Instance.SecRemainBoostExpByHour, remainBoostCoin);
                    CountDownExpiredItemUI.instance.UpdateExpriedCoinTime();
                }

                // The icon shows when match boosts remain or the expiry is still after the gift
                // timestamp; for example 0 matches and an expiry 50 past it still show it. Icons
                // are only switched on here, never off.
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0 ||
                       Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt > 0)
                {
                    ManualSingletonMono<GarageSceneController>.Instance.boostExpIcon.gameObject.SetActive(true);
                }

                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0 ||
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt > 0)
                {
                    ManualSingletonMono<GarageSceneController>.Instance.boostCoinIcon.gameObject.SetActive(true);
                }
            }
        }
    }
}
