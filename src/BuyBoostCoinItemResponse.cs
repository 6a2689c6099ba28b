/*
 * Reads the reply to a coin boost item purchase. On success, Read takes the gem total and the coin
 * boost match count as ints at positions 0 and 1, and two longs at 2 and 3. It then copies the gem
 * total and the purchase time onto the local player when both the manager and the player exist.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class BuyBoostCoinItemResponse : SGSFBaseResponse {

    public int userGem;
    public int userBoostCoinMatch;
    public long userBoostExpriedCoin;
    public long userBuyBoostItemAt;

    public BuyBoostCoinItemResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userGem = body.GetInt(0);
            userBoostCoinMatch = body.GetInt(1);
            userBoostExpriedCoin = body.GetLong(2);
            userBuyBoostItemAt = body.GetLong(3);
            if(Singleton<SGPlayersManager>.Instance !=null)
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt = userBuyBoostItemAt;
                }
        }
	}
}
