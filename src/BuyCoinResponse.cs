/*
 * Reads the reply to a coin purchase: on success it takes the gem and coin totals from positions 0
 * and 1 and sets both on the local player.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class BuyCoinResponse : SGSFBaseResponse {

    public int userGem;
    public int userCoin;

	public BuyCoinResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if(ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userGem = body.GetInt(0);
            userCoin = body.GetInt(1);
            // The totals reach the player only when one is loaded, but the public fields keep them
            // either way.
            if(Singleton<SGPlayersManager>.Instance.PlayerMe !=null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = userCoin;
            }
        }       
	}

	public override string ToString ()
	{
		return string.Format ("[BuyCoinResponse: error={0}]",ErrorCode);
	}
	
}
