/*
 * Reads the reply to a chip equip request and rebuilds the equipped-chip record for one car. Read
 * takes the car ID. For each of the body, weapon and specific slots that is not null, it maps each
 * chip ID to its level through the local chip inventory and collects the IDs into the public
 * lists. The new detail replaces or adds the car's entry on the local player, and then
 * OnEquippedChipChanged is raised with the car ID.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using System.Collections.Generic;
using UnityEngine;

public class EquipChipResponse : SGSFBaseResponse
{
    public int carID;
    /// <summary>
    /// These lists stay null when the matching slot is null in the reply or when no local player is
    /// loaded.
    /// </summary>
    public List<int> listBodyChip;
    public List<int> listWeaponChip;
    public List<int> listSpecificChip;
    public EquipChipResponse(int type, string id, int errorCode) : base(type, id, errorCode)
    {
       
    }

    public override void Read(ISFSArray body)
    {
        if(ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            carID = body.GetInt(0);
            if (Singleton<SGPlayersManager>.Instance != null)
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    CarChipDetail carChipDetail = new CarChipDetail();
                    // A null slot leaves that dictionary as CarChipDetail's constructor sets it.
                    if (!body.IsNull(1))
                    {
                        carChipDetail.dictBodyChip = new Dictionary<int, int>();
                        AddCarChipDetail(body.GetSFSArray(1), carChipDetail.dictBodyChip);
                        listBodyChip = new List<int>();
                        // The list is built from the dictionary, not the raw array, so it holds
                        // only chips found in the inventory, each once.
                        foreach (KeyValuePair<int, int> pair in carChipDetail.dictBodyChip)
                        {
                            listBodyChip.Add(pair.Key);
                        }
                    }
                    if (!body.IsNull(2))
                    {
                        carChipDetail.dictWeaponChip = new Dictionary<int, int>();
                        AddCarChipDetail(body.GetSFSArray(2), carChipDetail.dictWeaponChip);
                        listWeaponChip = new List<int>();
                        foreach (KeyValuePair<int, int> pair in carChipDetail.dictWeaponChip)
                        {
                            listWeaponChip.Add(pair.Key);
                        }

                    }
                    if (!body.IsNull(3))
                    {
                        carChipDetail.dictSpecificChip = new Dictionary<int, int>();
                        AddCarChipDetail(body.GetSFSArray(3), carChipDetail.dictSpecificChip);
                        listSpecificChip = new List<int>();
                        foreach (KeyValuePair<int, int> pair in carChipDetail.dictSpecificChip)
                        {
                            listSpecificChip.Add(pair.Key);
                        }
                    }
                    // The car's previous detail is replaced whole, not merged slot by slot.
                    if (Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(carID))
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip[carID] = carChipDetail;
                    }
                    else
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.Add(carID, carChipDetail);
                    }
                    // Listeners run after the player's record is updated, so they see the new
                    // chips.
                    if (CarChipDetail.OnEquippedChipChanged != null)
                    {
                        CarChipDetail.OnEquippedChipChanged(carID);
                    }
                }
        }
    }

    public override string ToString()
    {
        return string.Format("[EquipChipResponse: error={0}]", ErrorCode);
    }

    /// <summary>
    /// Maps chip IDs to levels from the local inventory. IDs not owned, or repeated in srcData, are
    /// logged and skipped; for example 3, 3, 8 with only chip 3 owned yields one entry and two
    /// error logs. It is called only inside Read's player check.
    /// </summary>
    private void AddCarChipDetail(ISFSArray srcData, Dictionary<int, int> desData)
    {
        for (int i = 0; i < srcData.Size(); i++)
        {
            int chipID = srcData.GetInt(i);
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.ContainsKey(chipID))
            {
                int chipLevel = Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips[chipID];
                if (!desData.ContainsKey(chipID))
                {
                    desData.Add(chipID, chipLevel);
                }
                else
                {
                    Debug.LogErrorFormat("Exists id chip: {0}", chipID);
                }
            }
            else
            {
                Debug.LogErrorFormat("chip: {0} not found in inventory", chipID);
            }
        }
    }
}
