/*
 * Builds a request that sets which chips are equipped on one car. Write sends the car ID, then the
 * body, weapon and specific chip lists, each turned into a nested SFS array of ints. A null list
 * is sent as a null entry, so the three lists always hold positions 1, 2 and 3. EquipChipResponse
 * checks each of those positions for null.
 */
using System.Collections.Generic;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class EquipChipRequest : SGSFBaseRequest
{
    private int carID;
    private List<int> listBodyChips;
    private List<int> listWeaponChips;
    private List<int> listSpecificChips;
    public EquipChipRequest(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips) : base(SGSFRequestType.EQUIP_CHIP)
    {
        carID = _carID;
        listBodyChips = _listBodyChips;
        listWeaponChips = _listWeaponChips;
        listSpecificChips = _listSpecificChips;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(carID);
        // An empty list still becomes an empty nested array, which is not the same as a null
        // entry; for example a list of 5 and 9 becomes a nested array of two ints.
        if (listBodyChips != null)
        {
            ISFSArray arrayBodyChips = new SFSArray();
            for (int i = 0; i < listBodyChips.Count; i++)
            {
                arrayBodyChips.AddInt(listBodyChips[i]);
            }
            body.AddSFSArray(arrayBodyChips);
        }
        else
        {
            body.AddNull();
        }

        if (listWeaponChips != null)
        {
            ISFSArray arrayWeaponChips = new SFSArray();
            for (int i = 0; i < listWeaponChips.Count; i++)
            {
                arrayWeaponChips.AddInt(listWeaponChips[i]);
            }
            body.AddSFSArray(arrayWeaponChips);
        }
        else
        {
            body.AddNull();
        }

        if (listSpecificChips != null)
        {
            ISFSArray arraySpecificChips = new SFSArray();
            for (int i = 0; i < listSpecificChips.Count; i++)
            {
                arraySpecificChips.AddInt(listSpecificChips[i]);
            }
            body.AddSFSArray(arraySpecificChips);
        }
        else
        {
            body.AddNull();
        }
    }

}
