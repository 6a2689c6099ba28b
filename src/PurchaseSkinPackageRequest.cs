/*
 * Builds the skin package purchase request, which carries the store product id, transaction id,
 * receipt, an array of skins and the id of the special purchase that was bought.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseSkinPackageRequest : SGSFBaseRequest
{
private string productID;
private string transactionID;
private string receipt;
private string idSpecialPurchaseWasBought;
private ISFSArray arrSkin;
public PurchaseSkinPackageRequest(string _productID, string _transactionID, string _receipt, string _idSpecialPurchaseWasBought, ISFSArray _arrSkin) : base(SGSFRequestType.SKIN_PACKAGE)
{
this.productID = _productID;
this.transactionID = _transactionID;
this.receipt = _receipt;
this.idSpecialPurchaseWasBought = _idSpecialPurchaseWasBought;
this.arrSkin = _arrSkin;
}
public override void Write (ISFSArray body)
{
body.AddUtfString (productID);
body.AddUtfString (transactionID);
body.AddUtfString (receipt);
// The body order is three strings, then the skin array, then the special-purchase id. This differs
// from the constructor's parameter order.
body.AddSFSArray (arrSkin);
body.AddUtfString (idSpecialPurchaseWasBought);
}
}
