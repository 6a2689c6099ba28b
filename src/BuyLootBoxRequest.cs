/*
 * Builds a loot box purchase request; Write sends the box type as its int value and then the
 * amount to buy, in that order.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuyLootBoxRequest : SGSFBaseRequest {

	private LootBoxType lootBoxType;
    private int amount;

	public BuyLootBoxRequest(LootBoxType _lootBoxType, int _amount) : base (SGSFRequestType.BUY_LOOTBOX)
	{
		lootBoxType = _lootBoxType;
        amount = _amount;
	}
	
	public override void Write(ISFSArray body)
	{
		body.AddInt((int)lootBoxType);
        body.AddInt(amount);
	}
	
}
