/*
 * Builds the stamina refill request for one car.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RefillStaminaRequest : SGSFBaseRequest
{
private int typeRefill;
private int carId;

/// <summary>
/// Refill an amount of car stamina
/// </summary>
public RefillStaminaRequest(int _typeRefill, int _carId) : base(SGSFRequestType.REFILL_CAR_STAMINA)
{
this.typeRefill = _typeRefill;
this.carId = _carId;
}

public override void Write (ISFSArray body)
{
// The refill type is written first, then the car id.
body.AddInt (this.typeRefill);
body.AddInt (this.carId);
}
}
