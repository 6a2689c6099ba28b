/*
 * Builds the car purchase request, sending the car id and value type as ints and then the
 * owned-car string, in that order.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseCarRequest : SGSFBaseRequest
{
private int carID;
private int valueType;
private string strOwnedCar;

public PurchaseCarRequest(int _carID, int _valueType, string _strOwnedCar) : base(SGSFRequestType.PURCHASE_CAR)
{
this.carID = _carID;
this.valueType = _valueType;
this.strOwnedCar = _strOwnedCar;
}

public override void Write (ISFSArray body)
{
body.AddInt (this.carID);
body.AddInt (this.valueType);
body.AddUtfString (this.strOwnedCar);
}
}
