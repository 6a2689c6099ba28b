/*
 * Builds a boost item purchase request that names its kind. Write sends the boost item type as its
 * int value at position 0 and the item ID at position 1.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuyBoostItemRequest : SGSFBaseRequest {

    private BoostItemType boostItemType;
    private int boostItemID;

    public BuyBoostItemRequest (BoostItemType _boostItemType, int _boostItemID) : base(SGSFRequestType.BUY_BOOST_ITEM)
	{
        boostItemType = _boostItemType;
        boostItemID = _boostItemID;
    }

	public override void Write(ISFSArray body)
	{
        body.AddInt((int)boostItemType);
        body.AddInt(boostItemID);
    }

	
}
