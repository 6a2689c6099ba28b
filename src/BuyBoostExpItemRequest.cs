/*
 * Builds an experience boost item purchase request; Write puts the item ID given to the
 * constructor into the body as a single int.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;

public class BuyBoostExpItemRequest : SGSFBaseRequest
{
    private int boostExpItemID;
    public BuyBoostExpItemRequest(int _boostExpItemID) : base(SGSFRequestType.BUY_BOOST_EXP_ITEM)
    {
        boostExpItemID = _boostExpItemID;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(boostExpItemID);
    }



}
