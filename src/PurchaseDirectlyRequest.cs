/*
 * Builds the direct purchase request, writing the coin, scrap and skin shard amounts as three ints
 * in that order.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseDirectlyRequest : SGSFBaseRequest
{

private int coin;
private int scrap;
private int skinShard;

public PurchaseDirectlyRequest(int _coin, int _scrap, int _skinShard) : base(SGSFRequestType.PURCHASE_DIRECTLY)
{
this.coin = _coin;
this.scrap = _scrap;
this.skinShard = _skinShard;
}

public override void Write (ISFSArray body)
{
body.AddInt (this.coin);
body.AddInt (this.scrap);
body.AddInt (this.skinShard);
}
}
