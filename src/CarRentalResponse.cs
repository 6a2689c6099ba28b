/*
 * Reads the reply to a car rental. On success it takes two longs, the rental expiry and the rent
 * time. On the local player it sets the expiry, stores the rent time in BuyBoostItemAt and marks
 * the car as rented.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class CarRentalResponse : SGSFBaseResponse {

    public long userCarRentalTime;
    public long userRentCarAt;

    public CarRentalResponse (int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userCarRentalTime = body.GetLong(0);
            userRentCarAt = body.GetLong(1);
            if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CarRentalTimeExpired = userCarRentalTime;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt = userRentCarAt;
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsRentCar = true;
            }
        }
	}
}
