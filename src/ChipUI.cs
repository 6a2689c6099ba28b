/*
 * Drives one chip tile in a chip list, holding the chip's config record and level and mirroring
 * them onto its name, icon, star bar and badge objects. Assigning ChipData runs each property
 * setter so the visuals follow the record, and ChipLevel sets the star fill. The tile recomputes
 * its upgrade badge whenever the local player's coin or scrap changes. It raises the static
 * OnChipItemSelected event when picked, and it builds colored rich-text attribute lists from
 * ';'-separated config strings.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChipUI : MonoBehaviour, IComparable {
	public static Action<ChipUI, bool> OnChipItemSelected;
	public static Action OnChipDeselected;

	[Header("Others")]
	public bool showSelector;
	public ChipListUI ListChip;
	public Text TextChipName;
	[Header("Image")]
	public Image ImgChipIcon, Border, HeaderBorder, FooterBorder, Stars;
	[Header("GameObject")]
	public GameObject NotiUpgrade, NotiEquip, IconEquipped, lockObject;
	private ConfigChipRecord chipData;
	private int chipLevel;
	private bool isEquipped;
	private bool isConvert;
	private bool isLocked = true;

	/// <summary>
	/// Orders tiles by ChipID ascending; equal IDs compare as 0.
	/// </summary>
	public int CompareTo(object obj) {
		ChipUI arg = (ChipUI)obj;

		if ( this.ChipID != arg.ChipID )
			return this.ChipID > arg.ChipID ? 1 : -1;

		return 0;
	}

	public void Init() {
		Stars.fillAmount = 0;
		TextChipName.text = string.Empty;
	}

	private void Start() {
		// Runs only when a local player exists, and each subscription is removed in OnDestroy.
		if ( NotiUpgrade ) NotiUpgrade.SetActive(isUpgradeable);
		if ( Singleton<SGPlayersManager>.Instance.PlayerMe != null ) {
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.scrapChanged += CheckChipCanUpgrade;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.coinChanged += CheckChipCanUpgrade;
		}
	}

	private void OnDestroy() {
		if ( Singleton<SGPlayersManager>.Instance.PlayerMe != null ) {
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.scrapChanged -= CheckChipCanUpgrade;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.coinChanged -= CheckChipCanUpgrade;
		}
	}

	public bool isEquippable {
		get {
			if ( Singleton<SGPlayersManager>.Instance.PlayerMe == null ) return false;
			// Reading this getter also shows or hides the NotiEquip badge as a side effect.
			bool CanEquip = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level >= ChipRequireLevel && !IsLocked;
			if ( NotiEquip ) NotiEquip.SetActive(CanEquip);
			return CanEquip;
		}
	}

	public bool isUpgradeable {
		get {
			if ( Singleton<SGPlayersManager>.Instance.PlayerMe == null ) return false;
			ConfigUpgradeChipRecord nextLevelConfig = SGConfigManager.configUpgradeChip.GetConfigByLevel(ChipLevel);
			// The cost row is looked up at the current level and priced by rarity. The chip must
			// also be unlocked, and its level may be at most the number of upgrade records.
			bool CanUpgrade = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin >= nextLevelConfig.GetCoinByRarity(this.ChipRarity) && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap >= nextLevelConfig.GetScrapByRarity(this.ChipRarity) && ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count && !IsLocked;
			if ( NotiUpgrade ) NotiUpgrade.SetActive(CanUpgrade);
			return CanUpgrade;
		}
	}

	public string ChipName {
		get {
			return chipData.name;
		}
		set {
			chipData.name = value;
			TextChipName.text = value;
		}
	}
	public int ChipRarity {
		get {
			return chipData.rarity;
		}
		set {
			chipData.rarity = value;
		}
	}
	public int ChipType {
		get {
			return chipData.type;
		}
		set {
			chipData.type = value;
			ImgChipIcon.sprite = ListChip.GetIconByTypeAndRarity(chipData.type, chipData.rarity);
		}
	}
	public int ChipClass {
		get {
			return chipData.chipClass;
		}
		set {
			chipData.chipClass = value;
		}
	}
	public int ChipID {
		get {
			return chipData.id;
		}
		set {
			chipData.id = value;
		}
	}
	public int ChipRequireLevel {
		get {
			return chipData.requiredLevel;
		}
		set {
			chipData.requiredLevel = value;
		}
	}
	public int ChipLevel {
		get {
			return chipLevel;
		}
		set {
			chipLevel = value;
			// The bar is split into record count plus one steps. For example, with 4 upgrade
			// records, level 2 fills 2 / 5 = 0.4.
			if ( Stars ) Stars.fillAmount = (float)chipLevel / (SGConfigManager.configUpgradeChip.Records.Count + 1f);
		}
	}
	public bool IsConvert {
		get {
			return isConvert;
		}
		set {
			isConvert = value;
			gameObject.SetActive(!value);
		}
	}
	public bool IsLocked {
		get {
			return isLocked;
		}
		set {
			isLocked = value;
			lockObject.SetActive(value);
			// Setting false clears the equipped state, and setting true leaves it unchanged.
			IsEquipped = value && IsEquipped;
		}
	}
	public bool IsEquipped {
		get {
			return isEquipped;
		}
		set {
			isEquipped = value;
			IconEquipped.SetActive(value);
		}
	}
	public ConfigChipRecord ChipData {
		get {
			return chipData;
		}
		set {
			// Rarity is assigned before type because the ChipType setter picks the icon from both
			// type and rarity.
			chipData = value;
			ChipName = value.name;
			ChipRarity = value.rarity;
			ChipType = value.type;
			ChipClass = value.chipClass;
			ChipID = value.id;
			ChipRequireLevel = value.requiredLevel;
		}
	}

	/// <summary>
	/// The amount passed by the coin and scrap events is not read; the badge is recomputed from the
	/// player's current totals.
	/// </summary>
	private void CheckChipCanUpgrade(int money = 0) {
		if ( NotiUpgrade ) NotiUpgrade.SetActive(isUpgradeable);
	}

	public void SetChipUI(ChipUI chip) {
		ImgChipIcon.sprite = chip.ImgChipIcon.sprite;
		TextChipName.text = chip.TextChipName.text;
		TextChipName.color = chip.TextChipName.color;
		// ChipData runs after the copied name and icon and sets them again from the record, so the
		// level is copied last.
		ChipData = chip.ChipData;
		ChipLevel = chip.ChipLevel;
		ChipRequireLevel = chip.ChipRequireLevel;
	}

	public void OnChipSelected() {
		if ( OnChipItemSelected != null ) {
			// The static selection is only updated when a listener is subscribed, and it is set
			// before the event fires so handlers can read it.
			ChipListUI.selectedChipUI = this;
			OnChipItemSelected(this, this.showSelector);
			CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_chip_select", 0.0f, CustomMusicController.VOLUME_SFX);
		}
	}

	public bool CheckChipCanEquipByClass(int carID, int carClass = 1) {
		if ( carClass != ChipClass ) return false;
		bool isChipEquipped = false;
		if ( Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(carID) ) {
			CarChipDetail chipDetailList = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip[carID];
			isChipEquipped = chipDetailList.GetEquippedChips().ContainsKey(ChipID);
		}
		// Because of short-circuiting, an already equipped chip returns false without evaluating
		// isEquippable, so its NotiEquip badge is not refreshed.
		return !isChipEquipped && isEquippable;
	}

	public bool CheckChipCanEquipByType(int carID, int chipType = 1) {
		// This matches CheckChipCanEquipByClass except that it filters on chip type instead of
		// chip class.
		if ( chipType != ChipType ) return false;
		bool isChipEquipped = false;
		if ( Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(carID) ) {
			CarChipDetail chipDetailList = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip[carID];
			isChipEquipped = chipDetailList.GetEquippedChips().ContainsKey(ChipID);
		}
		return !isChipEquipped && isEquippable;
	}

	public string GetAttributeDetail() {
		string text = string.Empty;
		ConfigChipAttributeRecord chipAttribute;
		// IDs and level values are paired by index, so both lists must have the same order and at
		// least as many values as IDs. int.Parse throws on a non-numeric ID.
		string[] attributeIDList = ChipData.idAttribute.Split(new char[] { ';' });
		string[] attributeValueList = ChipData.GetChipValueByLevel(ChipLevel).Split(new char[] { ';' });
		for ( int i = 0; i < attributeIDList.Length; i++ ) {
			chipAttribute = GetChipAttributeByID(int.Parse(attributeIDList[i]));
			float value;
			if ( float.TryParse(attributeValueList[i], out value) ) {
				// A positive value uses the pros format in green. Zero and negative values use the
				// cons format in red with the sign dropped; a value that does not parse adds no
				// line.
				if ( value > 0) {
					text += $"<color=#00FF01FF>{string.Format(chipAttribute.pros, Mathf.Abs(value))}</color>\n";
				}
				else {
					text += $"<color=#FF0000FF>{string.Format(chipAttribute.cons, Mathf.Abs(value))}</color>\n";
				}
			}
		}
		return text;
	}

	public string GetAttributeUpgradeDetail() {
		string extendStat = string.Empty;
		string text = string.Empty;
		int nextLevel = 0;
		ConfigChipAttributeRecord chipAttribute;
		string[] attributeIDList = ChipData.idAttribute.Split(new char[] { ';' });
		string[] attributeValueList = ChipData.GetChipValueByLevel(ChipLevel).Split(new char[] { ';' });
		// Once the level is past the record count, nextLevel stays 0. Those values are still
		// parsed but are not shown in the output.
		if (ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count) {
			nextLevel = ChipLevel;
			nextLevel += 1;
		}
		string[] attributeValueNextLevelList = ChipData.GetChipValueByLevel(nextLevel).Split(new char[] { ';' });
		for ( int i = 0; i < attributeIDList.Length; i++ ) {
			chipAttribute = GetChipAttributeByID(int.Parse(attributeIDList[i]));
			// A '%' in the pros text adds a percent sign after the next-level number.
			if(chipAttribute.pros.Contains("%")){
				extendStat = "%";
			}else{
				extendStat = string.Empty;
			}

			float value;
			// This is parsed before the current value is checked, so a non-numeric next-level
			// entry throws FormatException.
			float valueNextLevel = float.Parse(attributeValueNextLevelList[i]);
			if ( float.TryParse(attributeValueList[i], out value) ) {
				if (ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count) {
					if ( value > 0) {
						text += $"<color=#00FF01FF>{string.Format(chipAttribute.pros, value)} =></color><color=#DFE104FF> ({valueNextLevel}{extendStat})</color>\n";
					}
					else {
						value = Mathf.Abs(value);
						text += $"<color=#FF0000FF>{string.Format(chipAttribute.cons, value)}=></color><color=#DFE104FF> ({valueNextLevel}{extendStat})</color>\n";
					}
				} else {
					if ( value > 0) {
						text += $"<color=#00FF01FF>{string.Format(chipAttribute.pros, value)}</color>\n";
					}
					else {
						value = Mathf.Abs(value);
						text += $"<color=#FF0000FF>{string.Format(chipAttribute.cons, value)}</color>\n";
					}
				}
			}
		}
		return text;
	}

	public ConfigChipAttributeRecord GetChipAttributeByID(int id) {
		return SGConfigManager.configChipAttribute.GetChipByID(id);
	}
}
