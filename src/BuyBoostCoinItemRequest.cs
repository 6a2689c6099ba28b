/*
 * Builds a coin boost item purchase request; Write puts the item ID given to the constructor into
 * the body as a single int.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuyBoostCoinItemRequest : SGSFBaseRequest {

    private int boostCoinItemID;

    public BuyBoostCoinItemRequest (int _boostCoinItemID) : base(SGSFRequestType.BUY_BOOST_COIN_ITEM)
	{
        boostCoinItemID = _boostCoinItemID;
    }

	public override void Write(ISFSArray body)
	{
        body.AddInt(boostCoinItemID);
    }

	
}
