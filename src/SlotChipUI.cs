/*
 * Manages a row of equip slots for one chip type; a slot counts as filled when its ChipUI object
 * is active, and its plus image is then hidden. Toggle changes pick the current slot, then either
 * raise the static chip-selected event for a filled slot or clear the detail panel for an empty
 * one. The parameterless EquipChip and RemoveChip act on that current slot, so a toggle must set
 * currentSelected first, while the indexed versions act on a given slot. Slots, ImgPlus and
 * ToggleSlots are read with the same index and need matching lengths.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Hashtable = Utility.Hashtable;
public class SlotChipUI : MonoBehaviour
{
    public TypeChip chipType;

    public GameObject[] ImgPlus;
    public Toggle[] ToggleSlots;
    public ChipUI[] Slots;
    /// <summary>
    /// Index of the last toggle found on; it starts at 0 and keeps its value when every toggle goes
    /// off.
    /// </summary>
    int currentSelected;


    void Start()
    {
        OnSceneLoadCompleted();
    }

    void OnSceneLoadCompleted()
    {
        // Removing first keeps a repeated call from subscribing the handlers twice.
        RemoveListeners();
        AddListeners();
    }

    void OnDestroy()
    {
        // The events are static, so unsubscribing stops them calling back into a destroyed object.
        RemoveListeners();
    }

    public void AddListeners()
    {
        ChipListUI.OnEquipChip += EquipChip;
        ChipUI.OnChipItemSelected += OnChipSelected;

        for (var i = 0; i < ToggleSlots.Length; i++)
        {
            Toggle toggle = ToggleSlots[i];
            toggle.onValueChanged.AddListener(OnSlotSelected);
        }
    }

    public void RemoveListeners()
    {
        ChipListUI.OnEquipChip -= EquipChip;
        ChipUI.OnChipItemSelected -= OnChipSelected;

        for (var i = 0; i < ToggleSlots.Length; i++)
        {
            Toggle toggle = ToggleSlots[i];
            toggle.onValueChanged.RemoveListener(OnSlotSelected);
        }
    }

    public ChipUI GetSelectedChip()
    {
        return Slots[currentSelected];
    }

    /// <summary>
    /// The isOn argument is ignored, and the first toggle that is on wins.
    /// </summary>
    public void OnSlotSelected(bool isOn)
    {
        for (var i = 0; i < ToggleSlots.Length; i++)
        {
            if (ToggleSlots[i].isOn)
            {
                currentSelected = i;

                if (!IsEmpty(i))
                {
                    ChipUI.OnChipItemSelected(Slots[currentSelected], Slots[currentSelected].showSelector);
                }
                else
                {
                    ToggleSlots[i].isOn = false;
                    Slots[i].ListChip.detailUI.ShowChipDetail(string.Empty, string.Empty, false);
                    Slots[i].ListChip.ButtonRemove.gameObject.SetActive(false);
                }
                break;
            }
        }
    }

    public void OnChipSelected(ChipUI chip, bool showSelector)
    {
        // Every slot still empty at this point receives the chip, so with two empty slots both
        // show it.
        if (chip.ChipType == (int)chipType)
        {
            for (var i = 0; i < Slots.Length; i++)
            {
                if (IsEmpty(i))
                {
                    Slots[i].SetChipUI(chip);
                }
            }
        }
    }

    public void OnChipSelected(int slot, ChipUI chip)
    {
        Slots[slot].SetChipUI(chip);
    }

    /// <summary>
    /// A slot is empty exactly when its ChipUI object is inactive, whatever chip data it holds.
    /// </summary>
    public bool IsEmpty(int slot)
    {
        return !Slots[slot].gameObject.activeSelf;
    }

    public bool hasEmptySlot()
    {
        for (var i = 0; i < Slots.Length; i++)
        {
            if (IsEmpty(i))
            {
                return true;
            }
        }

        return false;
    }

    public bool isChipEquipped(ChipUI chip)
    {
        for (var i = 0; i < Slots.Length; i++)
        {
            if (!IsEmpty(i) && Slots[i].ChipID == chip.ChipID)
            {
                return true;
            }
        }

        return false;
    }

    public void EquipChipToEmptySlot(ChipUI chip)
    {
        if (chip.ChipType != (int)chipType)
        {
            return;
        }

        // Only the first empty slot is filled and made visible; a chip of another type returned
        // above without any change.
        for (var i = 0; i < Slots.Length; i++)
        {
            if (IsEmpty(i))
            {
                OnChipSelected(i, chip);
                EquipChip(i);
                return;
            }
        }
    }

    public void EquipChip()
    {
        Slots[currentSelected].gameObject.SetActive(true);
        ImgPlus[currentSelected].SetActive(false);

    }
  
    public void EquipChip(int slot)
    {
        Slots[slot].gameObject.SetActive(true);
        ImgPlus[slot].SetActive(false);
        ToggleSlots[slot].group.SetAllTogglesOff();
    }
    
    public void RemoveChip()
    {
        Slots[currentSelected].gameObject.SetActive(false);
        ImgPlus[currentSelected].SetActive(true);
        ToggleSlots[currentSelected].group.SetAllTogglesOff();
    }
   
    public void RemoveChip(int slot)
    {
        Slots[slot].gameObject.SetActive(false);
        ImgPlus[slot].SetActive(true);
    }

    public void RemoveAllSlot()
    {
        for (var i = 0; i < Slots.Length; i++)
        {
            RemoveChip(i);
        }
    }
}
