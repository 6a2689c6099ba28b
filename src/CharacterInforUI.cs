/*
 * Shows the chips equipped on the car chosen in CarListComp as icons in three slot rows: weapon,
 * body and special. Start records the car ID and registers the singleton. LoadCarChipInfor then
 * finds that car's CarChipDetail in the local player's CarChipModel, clones one ChipUI per
 * equipped chip and sorts the clones into per-type lists. UpdateChipInfor turns each list into
 * slot sprites picked by chip type and rarity. LoadBackCarChip empties the per-type lists and
 * repeats the load and display for the same car ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInforUI : MonoBehaviour
{
    [Header("Data")]
    public Sprite[] WeaponChipIcons;
    public Sprite[] BodyChipIcons;
    public Sprite[] SpecialChipIcons;

    public Image[] weaponSlotInfor;
    public Image[] bodySlotInfor;
    public Image[] specialSlotInfor;

    /// <summary>
    /// Template that CreateNewChipItem clones once for every equipped chip.
    /// </summary>
    public ChipUI chipUI;

    /// <summary>
    /// Read once in Start and reused by LoadBackCarChip, so a later change of
    /// CarListComp.selectedIdxCar is not picked up here.
    /// </summary>
    private int tempCarID;

    private CarChipDetail carChipDetail;
    private static CharacterInforUI _instance;


    /// <summary>
    /// Assigned in Start, not Awake, so code that reads Instance before this component's Start runs
    /// gets null or an older instance.
    /// </summary>
    public static CharacterInforUI Instance {
        get {
            return _instance;
        }
        set {
            _instance = value;
        }
    }

    private System.Collections.Generic.List<ChipUI> listCarChip = new System.Collections.Generic.List<ChipUI>();

    private System.Collections.Generic.List<ChipUI> listCarChipWeapon = new System.Collections.Generic.List<ChipUI>();

    private System.Collections.Generic.List<ChipUI> listCarChipBody = new System.Collections.Generic.List<ChipUI>();

    private System.Collections.Generic.List<ChipUI> listCarChipSpecial = new System.Collections.Generic.List<ChipUI>();



    private void Start() {
        tempCarID = CarListComp.selectedIdxCar;
        _instance = this;
        // Loading must come first, because UpdateChipInfor reads the per-type lists that
        // LoadCarChipInfor fills.
        LoadCarChipInfor();
        UpdateChipInfor();
    }

    private void LoadCarChipInfor() {
        listCarChip.Clear();
        CarChipModel carChipModel = (CarChipModel)SGPlayersManager.Instance.PlayerMe.CarChip;
        // Linear scan for the selected car; if no key matches, carChipDetail keeps its earlier
        // value, which is null on the first call.
        foreach (System.Collections.Generic.KeyValuePair<int, CarChipDetail> carChip in carChipModel.listCarChip) {
            if (carChip.Key == tempCarID) {
                carChipDetail = carChip.Value;
            }
        }

        // Only the dictionary keys (chip IDs) are used. Each becomes a fresh ChipUI clone with its
        // config record, added both to the combined list and to its type list. The body, weapon,
        // special order only affects listCarChip.
        foreach (System.Collections.Generic.KeyValuePair<int, int> chipEquip in carChipDetail.dictBodyChip) {
            ChipUI chip = CreateNewChipItem();
            chip.ChipData = new ConfigChipRecord().GetChipRecordByID(chipEquip.Key);
            listCarChip.Add(chip);
            listCarChipBody.Add(chip);
        }

        foreach (System.Collections.Generic.KeyValuePair<int, int> chipEquip in carChipDetail.dictWeaponChip) {
            ChipUI chip = CreateNewChipItem();
            chip.ChipData = new ConfigChipRecord().GetChipRecordByID(chipEquip.Key);
            listCarChip.Add(chip);
            listCarChipWeapon.Add(chip);
        }

        foreach (System.Collections.Generic.KeyValuePair<int, int> chipEquip in carChipDetail.dictSpecificChip) {
            ChipUI chip = CreateNewChipItem();
            chip.ChipData = new ConfigChipRecord().GetChipRecordByID(chipEquip.Key);
            listCarChip.Add(chip);
            listCarChipSpecial.Add(chip);
        }
    }

    private System.Collections.Generic.List<ChipUI> LoadChipFromDictionary(System.Collections.Generic.Dictionary<int, int> listChip) {
        System.Collections.Generic.List<ChipUI> listChipUI = new System.Collections.Generic.List<ChipUI>();

        foreach (System.Collections.Generic.KeyValuePair<int, int> chipEquip in listChip) {
        }

        return listChipUI;
    }

    /// <summary>
    /// Clones the template's GameObject with no parent and returns its ChipUI component, so the
    /// clone is not placed under any slot.
    /// </summary>
    private ChipUI CreateNewChipItem() {
        var newChip = Instantiate(chipUI.gameObject);
        return newChip.GetComponent<ChipUI>();
    }

    private void UpdateChipInfor() {
        // Slot arrays must be at least as long as each chip list, otherwise indexing throws; slots
        // past the list count are hidden.
        for(int i = 0; i < listCarChipWeapon.Count; i++){
            weaponSlotInfor[i].sprite = GetIconByTypeAndRarity(listCarChipWeapon[i].ChipType, listCarChipWeapon[i].ChipRarity);
            weaponSlotInfor[i].gameObject.SetActive(true);
        }
        for(int i = listCarChipWeapon.Count; i < weaponSlotInfor.Length; i++){
            weaponSlotInfor[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < listCarChipBody.Count; i++){
            bodySlotInfor[i].sprite = GetIconByTypeAndRarity(listCarChipBody[i].ChipType, listCarChipBody[i].ChipRarity);
            bodySlotInfor[i].gameObject.SetActive(true);
        }
        for(int i = listCarChipBody.Count; i < bodySlotInfor.Length; i++){
            bodySlotInfor[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < listCarChipSpecial.Count; i++){
            specialSlotInfor[i].sprite = GetIconByTypeAndRarity(listCarChipSpecial[i].ChipType, listCarChipSpecial[i].ChipRarity);
            specialSlotInfor[i].gameObject.SetActive(true);
        }
        for(int i = listCarChipSpecial.Count; i < specialSlotInfor.Length; i++){
            specialSlotInfor[i].gameObject.SetActive(false);
        }
        // Only the combined list is emptied; the per-type lists stay filled until LoadBackCarChip
        // clears them.
        listCarChip.Clear();
    }

    /// <summary>
    /// Type 2 maps to weapon icons and 3 to special icons; every other value, including 1, maps to
    /// body icons.
    /// </summary>
    private Sprite[] GetIconListByType(int chip_type) {
        switch (chip_type) {
            case 2:
                return WeaponChipIcons;
            case 3:
                return SpecialChipIcons;
            default:
                return BodyChipIcons;
        }
    }
    /// <summary>
    /// Rarity is used as a direct index, so it must lie between 0 and the array length minus one;
    /// e.g. type 2 with rarity 1 returns WeaponChipIcons[1].
    /// </summary>
    private Sprite GetIconByTypeAndRarity(int chip_type, int rarity) {
        return GetIconListByType(chip_type)[rarity];
    }

    /// <summary>
    /// The per-type lists are cleared first because LoadCarChipInfor only appends to them; without
    /// this, each reload would add the same icons again.
    /// </summary>
    public void LoadBackCarChip() {
        listCarChipBody.Clear();
        listCarChipWeapon.Clear();
        listCarChipSpecial.Clear();
        LoadCarChipInfor();
        UpdateChipInfor();
    }
}
