/*
 * Builds a car rental request. Write sends the product ID, the transaction ID and the receipt as
 * three UTF strings, in the order the constructor takes them.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class CarRentalRequest : SGSFBaseRequest {

    private string productID;
    private string transactionID;
    private string receipt;

    public CarRentalRequest (string _productID, string _transactionID, string _receipt) : base(SGSFRequestType.RENT_CAR)
	{
        productID = _productID;
        transactionID = _transactionID;
        receipt = _receipt;
	}
	
	public override void Write(ISFSArray body)
	{
        body.AddUtfString(productID);
        body.AddUtfString(transactionID);
        body.AddUtfString(receipt);
    }

	
}
