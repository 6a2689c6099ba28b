/*
 * Reads the reply to a boost item purchase and mirrors it onto the local player. On success, Read
 * takes the gem total and the exp and coin boost match counts as ints at positions 0 to 2, then
 * the two boost expiry values as longs at 3 and 4. All five values are written to the player's
 * properties only when both the players manager and the local player exist. Otherwise they stay on
 * this object.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class BuyBoostItemResponse : SGSFBaseResponse {

    public int userGem;
    public int boostExpMatch;
    public int boostCoinMatch;
    public long boostExpriedExp;
    public long boostExpriedCoin;

    public BuyBoostItemResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userGem = body.GetInt(0);
            boostExpMatch = body.GetInt(1);
            boostCoinMatch = body.GetInt(2);
            boostExpriedExp = body.GetLong(3);
            boostExpriedCoin = body.GetLong(4);
            if(Singleton<SGPlayersManager>.Instance !=null)
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch = boostExpMatch;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch = boostCoinMatch;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp = boostExpriedExp;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin = boostExpriedCoin;
                }
        }
	}
}
