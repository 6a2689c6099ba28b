/*
 * Handles the server's reply to opening a gift box. On success it reads thirteen values by fixed
 * position and copies the currencies, loot and boost counts into the local player. Boost expiry
 * times are only moved forward. When one grows, the global boost timer is reset and the countdown
 * UI is refreshed. Finally the garage boost icons are switched on when a boost is still held.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class RewardGiftboxResponse : SGSFBaseResponse
{
	public int giftBoxID;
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
	public long userGetGiftAt;

	public RewardGiftboxResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		// On a nonzero error code nothing is read, and the player keeps its old values.
		if (ErrorCode == 0)
		{
			// Ints fill positions 0 to 9 and longs fill positions 10 to 12. The server must send
			// them in exactly this order.
			this.giftBoxID = body.GetInt(0);
			this.typeAccess = body.GetInt(1);
			this.userCoin = body.GetInt(2);        
			this.userGem = body.GetInt(3);
			this.userScrap = body.GetInt(4);
			this.userCraftSkin = body.GetInt(5);
            this.userNumLootCommon = body.GetInt(6);
            this.userNumLootRare = body.GetInt(7);
            this.userNumBoostExpMatch = body.GetInt(8);
            this.userNumBoostCoinMatch = body.GetInt(9);
            this.userExpExpiredDate = body.GetLong(10);
            this.userCoinExpiredDate = body.GetLong(11);
			this.userGetGiftAt = body.GetLong (12);
			//Update userProperty
			if (SGPlayersManager.Instance.PlayerMe != null)
			{	
				SGPlayersManager.Instance.PlayerMe.Property.Coin = userCoin;
				SGPlayersManager.Instance.PlayerMe.Property.Gem = userGem;
				SGPlayersManager.Instance.PlayerMe.Property.Scrap = userScrap;
				SGPlayersManager.Instance.PlayerMe.Property.CraftSkin = userCraftSkin;
				SGPlayersManager.Instance.PlayerMe.Property.LootCommon = userNumLootCommon;
				SGPlayersManager.Instance.PlayerMe.Property.LootRare = userNumLootRare;
				SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch = userNumBoostExpMatch;
				SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch = userNumBoostCoinMatch;
				// BuyBoostItemAt is written before the expiry checks, so the differences below are
				// measured from this gift's timestamp.
				SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt = userGetGiftAt;

				//Update countdown
				if(SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp < userExpExpiredDate)
				{
					SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp = userExpExpiredDate;
					//Update/Reset boost exp buff(Reset countdown buff)
					long diffNgayMuaItem = (long)SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt;

					// The first argument is the exp countdown and the second is the coin
					// countdown. The coin side is passed back at its current remaining value. For
					// example, an expiry of 5000 with a gift time of 2000 passes 3000 for exp.
					GlobalTimer.Instance.SetCountDownBoostItemByHour(diffNgayMuaItem, GlobalTimer.Instance.SecRemainBoostCoinByHour);
					CountDownExpiredItemUI.instance.UpdateExpriedExpTime();
				}
                
				if(SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin < userCoinExpiredDate)
				{
					SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin = userCoinExpiredDate;
					//Update/Reset boost coin buff(Reset countdown buff)
					long diffNgayMuaItem = (long)SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt;

					// Here the exp side keeps its current remaining value and the coin side gets
					// the new difference.
					GlobalTimer.Instance.SetCountDownBoostItemByHour(GlobalTimer.Instance.SecRemainBoostExpByHour, diffNgayMuaItem);
					CountDownExpiredItemUI.instance.UpdateExpriedCoinTime();
				}

				// The icon is shown when match boosts remain or the expiry lies after the purchase
				// time. This code only ever turns it on.
				if (SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch > 0 || (SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt) > 0) 
				{
					ManualSingletonMono<GarageSceneController>.Instance.boostExpIcon.gameObject.SetActive (true);
				}

				if (SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch > 0 || (SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt) > 0) 
				{
					ManualSingletonMono<GarageSceneController>.Instance.boostCoinIcon.gameObject.SetActive (true);
				}
			}
		}
	}

	public override string ToString()
	{
		return string.Format("[RewardGiftboxResponse: error={0}]", ErrorCode);
	}
}
