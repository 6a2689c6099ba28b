/*
 * Builds the membership purchase request, writing the product id, transaction id and receipt as
 * three UTF strings in that order.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseMembershipRequest : SGSFBaseRequest
{
private string productID;
private string transactionID;
private string receipt;

public PurchaseMembershipRequest(string _productID, string _transactionID, string _receipt) : base(SGSFRequestType.MEMBER_SHIP)
{
this.productID = _productID;
this.transactionID = _transactionID;
this.receipt = _receipt;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (productID);
body.AddUtfString (transactionID);
body.AddUtfString (receipt);
}
}
