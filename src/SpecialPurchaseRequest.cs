/*
 * Carries a store purchase to the server and applies the result. The request sends product,
 * transaction, receipt and offer identifiers along with the skin and car strings. On success the
 * response reads eleven positional values. It then overwrites the local player's currencies, boost
 * expiries, purchase time, bought offer id, one skin slot and car string, and finally asks the
 * purchase UI to recheck its special-offer limits.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class SpecialPurchaseRequest : SGSFBaseRequest {

	private string productID;
	private string transactionID;
	private string receipt;
	private string idSpecialPurchaseWasBought;
	private string strSkinID;
	private string strCarID;
	public SpecialPurchaseRequest(string _productID, string _transactionID, string _receipt, string _idSpecialPurchaseWasBought, string _strSkinID, string _strCarID) : base (SGSFRequestType.SPECIAL_PURCHASE)
	{
		this.productID = _productID;
		this.transactionID = _transactionID;
		this.receipt = _receipt;
		this.idSpecialPurchaseWasBought = _idSpecialPurchaseWasBought;
		this.strSkinID = _strSkinID;
		this.strCarID = _strCarID;
	}

	/// <summary>
	/// The server reads these six strings by position, so their order here is part of the protocol.
	/// </summary>
	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
		body.AddUtfString (this.productID);
		body.AddUtfString (this.transactionID);
		body.AddUtfString (this.receipt);
		body.AddUtfString (this.idSpecialPurchaseWasBought);
		body.AddUtfString (this.strSkinID);
		body.AddUtfString (this.strCarID);
	}
}

public class SpecialPurchaseResponse : SGSFBaseResponse
{
	public int userGem;
	public int userCoin;
	public int userSkinShard;
	public int userScrap;
	public long expirationExpBoost;
	public long expirationCoinBoost;
	public long purchaseAt;
	public int groupID;
	public string strSkinID;
	public string idSpecialPurchaseWasBought;
	public string strCarID;
	public SpecialPurchaseResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		// Every field is read and applied only when ErrorCode is 0.
		if (ErrorCode == 0)
		{
			// Ints sit at positions 0 to 3, longs at 4 to 6, the offer id string at 7, the group
			// int at 8, and the skin and car strings at 9 and 10.
			this.userGem = body.GetInt(0);
			this.userCoin = body.GetInt(1);
			this.userSkinShard = body.GetInt(2);
			this.userScrap = body.GetInt(3);
			this.expirationExpBoost = body.GetLong(4);
			this.expirationCoinBoost = body.GetLong(5);
			this.purchaseAt = body.GetLong(6);
			this.idSpecialPurchaseWasBought = body.GetUtfString(7);
			this.groupID = body.GetInt (8);
			this.strSkinID = body.GetUtfString (9);
			this.strCarID = body.GetUtfString (10);

			if (SGPlayersManager.Instance.PlayerMe != null)
			{
				// These are plain overwrites with the server's totals, not increments.
				SGPlayersManager.Instance.PlayerMe.Property.Gem = this.userGem;
				SGPlayersManager.Instance.PlayerMe.Property.Coin = this.userCoin;
				SGPlayersManager.Instance.PlayerMe.Property.Scrap = this.userScrap;
				SGPlayersManager.Instance.PlayerMe.Property.CraftSkin = this.userSkinShard;
				SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp = this.expirationExpBoost;
				SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin = this.expirationCoinBoost;
				SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt = this.purchaseAt;
				SGPlayersManager.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought = this.idSpecialPurchaseWasBought;
				// groupID picks which entry of ListCarSkins receives the returned skin string.
				SGPlayersManager.Instance.PlayerMe.ListCarSkins [this.groupID] = this.strSkinID;
				SGPlayersManager.Instance.PlayerMe.StrCarID = this.strCarID;

				//Update countdown
				if(SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp < this.expirationExpBoost)
				{
					SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp = this.expirationExpBoost;
					//Update/Reset boost exp buff(Reset countdown buff)
					long diffNgayMuaItem = (long)SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt;

					GlobalTimer.Instance.SetCountDownBoostItemByHour(diffNgayMuaItem, GlobalTimer.Instance.SecRemainBoostCoinByHour);
					CountDownExpiredItemUI.instance.UpdateExpriedCoinTime();
				}

				if(SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin < this.expirationCoinBoost)
				{
					SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin = this.expirationCoinBoost;
					//Update/Reset boost coin buff(Reset countdown buff)
					long diffNgayMuaItem = (long)SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredCoin - SGPlayersManager.Instance.PlayerMe.Property.BuyBoostItemAt;

					GlobalTimer.Instance.SetCountDownBoostItemByHour(SGPlayersManager.Instance.PlayerMe.Property.BoostExpiredExp, diffNgayMuaItem);
					CountDownExpiredItemUI.instance.UpdateExpriedCoinTime();
				}

				// This check is called only after all of the player fields above have been
				// updated.
				PurchaseUI.Instance.UpdateCheckLimitSpecialPurchase();
			}
		}
	}
}
