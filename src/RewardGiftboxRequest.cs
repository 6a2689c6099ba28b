/*
 * Builds the giftbox reward request, writing the giftbox id and then the mail type as ints.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RewardGiftboxRequest : SGSFBaseRequest
{
private int giftboxID;
private int typeMail;

public RewardGiftboxRequest(int _giftboxID, int _typeMail) : base(SGSFRequestType.REWARD_GIFTBOX)
{
this.giftboxID = _giftboxID;
this.typeMail = _typeMail;
}

public override void Write (ISFSArray body)
{
body.AddInt (this.giftboxID);
body.AddInt (this.typeMail);
}
}
