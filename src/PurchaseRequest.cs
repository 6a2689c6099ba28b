/*
 * Builds the gem purchase request (BUY_GEM), writing the product id, transaction id and receipt as
 * three UTF strings.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseRequest : SGSFBaseRequest
{
private string productID;
private string transactionID;
private string receipt;

public PurchaseRequest(string _productID, string _transactionID, string _receipt) : base(SGSFRequestType.BUY_GEM){
productID = _productID;
transactionID = _transactionID;
receipt = _receipt;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (productID);
body.AddUtfString (transactionID);
body.AddUtfString (receipt);
}
}
