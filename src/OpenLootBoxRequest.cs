/*
 * Builds the loot box opening request.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class OpenLootBoxRequest : SGSFBaseRequest
{
private LootBoxType lootBoxType;
private int amountOpenBoxCommon;

public OpenLootBoxRequest(LootBoxType _lootBoxType, int _amountOpenBoxCommon = 1) : base(SGSFRequestType.OPEN_LOOTBOX)
{
this.lootBoxType = _lootBoxType;
this.amountOpenBoxCommon = _amountOpenBoxCommon;
}

public override void Write (ISFSArray body)
{
// The enum is sent as its integer value, followed by the count, which is 1 when the caller leaves
// it out.
body.AddInt ((int)this.lootBoxType);
body.AddInt (this.amountOpenBoxCommon);
}
}
