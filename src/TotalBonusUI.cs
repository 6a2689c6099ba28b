/*
 * Shows a car's base stats, its special skill and the combined effect of its chips in a detail
 * panel. Data enters through one of two paths. GetBonusInfo reads the chips saved on
 * chipList.tempCarID, and ShowAddedBonusInfo takes a chip set sent through the static OnChipEquip
 * delegate. Both paths fill equippedChips, sum chip attributes into one dictionary keyed by
 * attribute ID, write base values to the labels, overwrite some labels with bonus-adjusted text,
 * and then rebuild the group-2 attribute rows. The order matters because UpdateInfo reads
 * configStat, basicBulletDmgValue and configSpecialSkill, which the two earlier steps cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TotalBonusUI : MonoBehaviour {
	/// <summary>
	/// Static, so invoking it refreshes every subscribed instance from saved chip data rather than
	/// from a passed-in set.
	/// </summary>
	public static Action OnChipChanged;
	/// <summary>
	/// ShowAddedBonusInfo copies the entries into equippedChips, so later changes to the caller's
	/// dictionary do not affect this panel.
	/// </summary>
	public static Action<Dictionary<int, int>> OnChipEquip;	// int chipID, int chiplevel
	public ChipListUI chipList;
	public GameObject otherAttributeContent;
	public DetailCarStatusComp othersAttributeItem;
	public BasicDetailUI basicDetailUI;
	public SpecialSkillUI specialSkillUI;
	/// <summary>
	/// Chip ID to level for the car being shown. GetEquippedChips replaces it with the dictionary
	/// returned by CarChipDetail, and SetEquippedChips refills it in place.
	/// </summary>
	private Dictionary<int, int> equippedChips = new Dictionary<int, int>();
	/// <summary>
	/// The switch in GetSpecialSkilInfo is the only writer of these three fields. A branch that
	/// does not assign one leaves the value from an earlier call.
	/// </summary>
	private int specialValue1 = 0;
	private float specialValue2 = 0;
	private int specialValue3 = 0;
	private int burningDmg = 0;
	/// <summary>
	/// Main-gun kinetic damage after the doubling for car IDs 2 and 9. UpdateInfo adds attribute
	/// 202 to this base.
	/// </summary>
	private int basicBulletDmgValue = 0;
	/// <summary>
	/// These three records are cached by GetBasicInfo and GetSpecialSkilInfo so that UpdateInfo can
	/// rebuild the "base + bonus" text without fetching them again.
	/// </summary>
	private ConfigStatsRecord configStat;
	private ConfigMainGunRecord configMainGun;
	private ConfigSpecialSkillRecord configSpecialSkill;

	void Start(){
		GetBonusInfo();

		// Removing first keeps a handler from being subscribed twice if AddListeners was already
		// called. Removing a handler that is not subscribed does nothing.
		RemoveListeners();
		AddListeners();
	}

	void OnDestroy() {
		// Unsubscribes so the static delegates no longer call into a destroyed component.
		RemoveListeners();
	}

	public void AddListeners() {
		OnChipChanged += GetBonusInfo;
		OnChipEquip += ShowAddedBonusInfo;
	}

	public void RemoveListeners() {
		OnChipChanged -= GetBonusInfo;
		OnChipEquip -= ShowAddedBonusInfo;
	}

	/// <summary>
	/// Refreshes from the player's saved chips. The steps must run in this order, because
	/// UpdateInfo overwrites label text that GetBasicInfo and GetSpecialSkilInfo wrote and uses the
	/// records they cached.
	/// </summary>
	public void GetBonusInfo() {
		GetEquippedChips(chipList.tempCarID);
		Dictionary<int, float> totalBonus = GetTotalBonusList();
		GetBasicInfo(chipList.tempCarID);
		GetSpecialSkilInfo(chipList.tempCarID, totalBonus);
		UpdateInfo(totalBonus);
		GetBonusDetails(totalBonus);
	}

	/// <summary>
	/// Previews a chip set that may not be saved yet. The pipeline is the same as GetBonusInfo
	/// except for where the chips come from.
	/// </summary>
	public void ShowAddedBonusInfo(Dictionary<int, int> list) {
		SetEquippedChips(list);
		Dictionary<int, float> totalBonus = GetTotalBonusList();
		GetBasicInfo(chipList.tempCarID);
		GetSpecialSkilInfo(chipList.tempCarID, totalBonus);
		UpdateInfo(totalBonus);
		GetBonusDetails(totalBonus);
	}

	/// <summary>
	/// Destroys the old rows, then adds one row from the othersAttributeItem template for each
	/// group-2 attribute. A positive sum uses the attribute's pros text and a negative sum uses its
	/// cons text. A sum of exactly zero still gets a row, but its labels keep the template's text.
	/// </summary>
	public void GetBonusDetails(Dictionary<int, float> totalBonus) {
		SGGameObjectUtils.ClearAllChild(otherAttributeContent);
		ConfigChipAttributeRecord attributeConfig;
		foreach(var value in totalBonus) {
			attributeConfig = SGConfigManager.configChipAttribute.GetChipByID(value.Key);
			if (attributeConfig.group == 2) {
				GameObject temp = SGGameObjectUtils.LoadGameObject(otherAttributeContent.transform, othersAttributeItem.gameObject);
				DetailCarStatusComp otherItem = temp.GetComponent<DetailCarStatusComp>();
				if (value.Value > 0) {
					// The caption is the text before the sign character. For example, a pros
					// string of "Yield+" gives the sign '+' and the caption "Yield". A string with
					// no '+' is split on '-'.
					char labelSign = attributeConfig.pros.Contains("+") ? '+' : '-';
					string[] label = attributeConfig.pros.Split(labelSign);
					// Attribute 201 is shown as total homing missile damage instead of a
					// percentage. For example, base damage 100 with a sum of 15 gives (int)(100 *
					// 0.15) = 15, which displays as "115(+15)". The division is in float because
					// value.Value is a float.
					if (attributeConfig.id == 201) { // Boost Blast Yield
						ConfigGunRecord homingMinssileConfig = SGConfigManager.configGun.GetGunByName("HomingMissile");
						int baseHMDmg = homingMinssileConfig.kineticDamage + homingMinssileConfig.explosiveDamage;
						int upgradedHMDmg = (int)(baseHMDmg * (value.Value / 100));
						int totalHMDmg = baseHMDmg + upgradedHMDmg;
						otherItem.lbAttributeName.text = label[0];
						otherItem.lbAttributeValue.text = (labelSign == '+') ? (totalHMDmg + "<color=#00FF01FF>(" + labelSign + Mathf.Abs(upgradedHMDmg) + ")</color>") : (totalHMDmg + "<color=#FF0000FF>(" + labelSign + Mathf.Abs(upgradedHMDmg) + ")</color>");
					} else {
						otherItem.lbAttributeName.text = "<color=#00FF01FF>" + label[0] + "</color>";
						otherItem.lbAttributeValue.text = "<color=#00FF01FF>(" + labelSign + Mathf.Abs(value.Value) + "%)</color>";
					}
				} else if (value.Value < 0) {
					// This branch mirrors the positive one but uses the cons text. For attribute
					// 201 the upgrade amount is negative, so the total falls below the base.
					char labelSign = attributeConfig.cons.Contains("+") ? '+' : '-';
					string[] label = attributeConfig.cons.Split(labelSign);
					if (attributeConfig.id == 201) { // Boost Blast Yield
						ConfigGunRecord homingMinssileConfig = SGConfigManager.configGun.GetGunByName("HomingMissile");
						int baseHMDmg = homingMinssileConfig.kineticDamage + homingMinssileConfig.explosiveDamage;
						int upgradedHMDmg = (int)(baseHMDmg * (value.Value / 100));
						int totalHMDmg = baseHMDmg + upgradedHMDmg;
						otherItem.lbAttributeName.text = label[0];
						otherItem.lbAttributeValue.text = (labelSign == '+') ? (totalHMDmg + "<color=#00FF01FF>(" + labelSign + Mathf.Abs(upgradedHMDmg) + ")</color>") : (totalHMDmg + "<color=#FF0000FF>(" + labelSign + Mathf.Abs(upgradedHMDmg) + ")</color>");
					} else {
						otherItem.lbAttributeName.text = "<color=#00FF01FF>" + label[0] + "</color>";
						otherItem.lbAttributeValue.text = "<color=#00FF01FF>(" + labelSign + Mathf.Abs(value.Value) + "%)</color>";
					}
				}
				// The row is activated only after its labels are filled.
				temp.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Sums each attribute over all equipped chips. The level comes from the player's inventory
	/// entry for that chip ID, not from the level stored in equippedChips. An equipped chip that is
	/// missing from the inventory contributes nothing.
	/// </summary>
	public Dictionary<int, float> GetTotalBonusList() {
		float attributeValue = 0;	// to get only 1 value 10 (in json => 10;20)
		int attributeID = 0;		// to get only 1 value
		InventoryChipModel playerChips = Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip;
		Dictionary<int, float> totalBonus = new Dictionary<int, float>();

		foreach(var chip in equippedChips) {
			foreach(var inventory in playerChips.listChips) {
				if (chip.Key == inventory.Key) {	// compare equipped chip id with player inventory chips
					// Looks up the static chip config through a new, empty record instance.
					ConfigChipRecord config = (new ConfigChipRecord()).GetChipRecordByID(inventory.Key);	// get ref from config
					string[] attributeIDs = config.idAttribute.Split(';');	// it could have 2 attributes => aid;canid
					// The value list is indexed in parallel with attributeIDs, so it needs at
					// least as many entries. int.Parse and float.Parse throw on malformed entries.
					string[] chipValues = config.GetChipValueByLevel(inventory.Value).Split(';');	// => value1;value2
					for (int i = 0; i < attributeIDs.Length; i ++) {
						attributeID = int.Parse(attributeIDs[i]);
						attributeValue = float.Parse(chipValues[i]);
						// Sums chips that share an attribute. For example, one chip giving 101 =
						// +10 and another giving 101 = -4 produce 6. A sum can cancel to exactly
						// 0.
						if (totalBonus.ContainsKey(attributeID)) {
							totalBonus[attributeID] += attributeValue;
						} else {
							totalBonus.Add(attributeID, attributeValue);	// add config attribute id and value
						}
					}
				}
			}
		}
		return totalBonus;
	}

	/// <summary>
	/// Searches the saved car-chip list for carID. If the car has no entry, equippedChips stays
	/// empty, and all totals are empty too.
	/// </summary>
	public void GetEquippedChips(int carID) {
		equippedChips.Clear();
		CarChipModel carChip = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip;
		foreach (KeyValuePair<int, CarChipDetail> playerCarChip in carChip.listCarChip) {
			if (playerCarChip.Key == carID) {
				CarChipDetail chipDetail = playerCarChip.Value;
				// Uses the returned dictionary as is, so equippedChips and the car's chip detail
				// may refer to the same object.
				equippedChips = chipDetail.GetEquippedChips();
				break;
			}
		}
	}

	/// <summary>
	/// Clears and then copies. Duplicate keys cannot occur because the source is itself a
	/// dictionary.
	/// </summary>
	public void SetEquippedChips(Dictionary<int, int> list) {
		equippedChips.Clear();
		foreach(var item in list) {
			equippedChips.Add(item.Key, item.Value);
		}
	}

	/// <summary>
	/// idx is used as the car ID for both the stats lookup and the main-gun lookup. If either
	/// lookup returns null, the matching labels and cached values keep their previous contents.
	/// </summary>
	public void GetBasicInfo(int idx) {
		configStat = SGConfigManager.configStats.GetStatsById(idx);
		if (configStat != null) {
			basicDetailUI.lbArmorValue.text = configStat.maxHP + string.Empty;
			basicDetailUI.lbSpeedValue.text = configStat.maxSpeed + string.Empty;
		}

		configMainGun = SGConfigManager.configMainGun.GetGunByCarID(idx);

		if (configMainGun != null)
		{
			basicBulletDmgValue = configMainGun.kineticDamage;

			//If idx is Hummer(2) and Motor(9), They will have x2 basicBulletDmgValue
			if (idx == 2 || idx == 9)
			{
				basicBulletDmgValue = configMainGun.kineticDamage * 2;
			}

			basicDetailUI.lbBulletDmgValue.text = basicBulletDmgValue + string.Empty;
			// Shots per second, floored. For example, a cooldown of 0.3 gives 3.33, which displays
			// as "3".
			float fireRate = 1 / configMainGun.timeBulletCooldown;
			basicDetailUI.lbFireRateValue.text = Mathf.FloorToInt(fireRate) + string.Empty;

			// This check runs after the number is written, so a zero cooldown replaces that text
			// with "Infinity".
			if (configMainGun.timeBulletCooldown == 0)
			{
				basicDetailUI.lbFireRateValue.text = "Infinity";
			}
		}
	}

	/// <summary>
	/// Hides every optional special-skill row and the burn icon. Each car ID from 0 to 9 then shows
	/// only the rows it uses and picks one attribute ID, from 304 to 313, whose percentage bonus
	/// adjusts one shown value. Any other ID leaves the rows hidden and keeps the previous
	/// configSpecialSkill.
	/// </summary>
	public void GetSpecialSkilInfo(int idx, Dictionary<int, float> _totalBonus) {
		int attributeID = 0;
	
		for (int i = 0; i < specialSkillUI.content.childCount; i ++){			//Hide all the children in special skill content
			specialSkillUI.content.GetChild(i).gameObject.SetActive(false);
		}

		specialSkillUI.burnIcon.gameObject.SetActive(false);

		switch (idx){
		case 0:	// Big Foot
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("BigfootSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			specialValue2 = configSpecialSkill.radiusImpact;
			specialSkillUI.lbSpecial1.text = "Dmg";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "AoE";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);

			attributeID = 304;
			// Attribute 304 scales the AoE radius shown in the second value label.
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 1:	// Ferrari
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("FerrariSpecialSkill");
			// For example, kinetic 3 plus explosive 2 is 5 per 100ms, which is 50 DPS.
			specialValue1 = (configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage) * 10;	// Its special skill is dmg/100ms
			specialValue2 = configSpecialSkill.timeDestroy;			// duration burning

			burningDmg = configSpecialSkill.burningDamage;
			specialSkillUI.lbSpecial1.text = "DPS";		
			// Displays as "50 + 8", with the second number being the burn damage marked by the
			// burn icon shown below.
			specialSkillUI.lbSpecialValue1.text = specialValue1 + " + " + burningDmg;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.burnIcon.gameObject.SetActive(true);

			specialSkillUI.lbSpecial2.text = "Duration";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);


			attributeID = 305;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 2:	// Humvee
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("HummerSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			specialValue2 = configSpecialSkill.speed;
			// The lifespan is truncated to whole seconds for display.
			specialValue3 = (int)configSpecialSkill.timeDestroy;

			burningDmg = configSpecialSkill.burningDamage;
			specialSkillUI.lbSpecial1.text = "Dmg";		
			specialSkillUI.lbSpecialValue1.text = specialValue1 + " + " + burningDmg;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.burnIcon.gameObject.SetActive(true);


			specialSkillUI.lbSpecial2.text = "Spider Spd";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);
			specialSkillUI.lbSpecial3.text = "Spider Lifespan";
			specialSkillUI.lbSpecialValue3.text = specialValue3 + string.Empty;
			specialSkillUI.lbSpecial3.gameObject.SetActive(true);

			attributeID = 306;
			// Attribute 306 scales the spider speed, not the damage.
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 3:	// Van
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("VanSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			specialSkillUI.lbSpecial1.text = "Dmg";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);

			attributeID = 307;
			// The Van has no second row, so attribute 307 scales the damage label instead.
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue1, specialValue1);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 4:	// Tesla
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("TeslaSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			// This is a fixed display value, not read from config.
			specialValue2 = 1.5f;	// Stun time will have the value as 1.5 after getting special skill
			specialSkillUI.lbSpecial1.text = "Dmg";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "Stun Time";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);

			attributeID = 308;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 5:	// Assassin
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("AssassinSpecialSkill");
			specialValue1 = (int)configSpecialSkill.extraEffect1;	// dmg multiplier is kept on extra effect
			specialValue2 = configSpecialSkill.durationEffect;		// it is invisible time
			specialSkillUI.lbSpecial1.text = "Dmg Multiplier";
			// Uses the truncated multiplier; for example, an extraEffect1 of 2.7 displays as "x2".
			specialSkillUI.lbSpecialValue1.text = "x" + specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "Invisible Time";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);

			attributeID = 309;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;		
		case 6:	// Police
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("PoliceSpecialSkill");
			// Damage divided by extraEffect1, then truncated. For example, 30 / 0.5 gives 60.
			specialValue1 = (int)((configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage) / configSpecialSkill.extraEffect1);
			// For example, 0.25 displays as "25%".
			specialValue2 = 100f * configSpecialSkill.extraEffect2;	// extraEffect2 is a fraction, shown as percent
			specialValue3 = (int)configSpecialSkill.durationEffect;
			specialSkillUI.lbSpecial1.text = "DPS";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "Enemy Spd. as Dmg";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + "%";
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);
			specialSkillUI.lbSpecial3.text = "Duration";
			specialSkillUI.lbSpecialValue3.text = specialValue3 + string.Empty;
			specialSkillUI.lbSpecial3.gameObject.SetActive(true);

			attributeID = 310;
			// Attribute 310 scales the duration shown in the third row.
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue3, specialValue3);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 7:	// IceCream
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("IceCreamSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			specialValue2 = configSpecialSkill.radiusImpact;
			specialValue3 = (int)configSpecialSkill.durationEffect;
			specialSkillUI.lbSpecial1.text = "Dmg";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "AoE";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);
			specialSkillUI.lbSpecial3.text = "Freeze Time";
			specialSkillUI.lbSpecialValue3.text = specialValue3 + string.Empty;
			specialSkillUI.lbSpecial3.gameObject.SetActive(true);

			attributeID = 311;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue3, specialValue3);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 8:	// Ambulance
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("AmbulanceSpecialSkill");
			// Total damage spread over the effect duration. For example, 40 over 4 seconds gives
			// 10 DPS.
			specialValue1 = (int)((configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage) / configSpecialSkill.durationEffect);
			specialValue2 = configSpecialSkill.durationEffect;
			specialSkillUI.lbSpecial1.text = "DPS";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "Duration";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);

			attributeID = 312;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue3, specialValue3);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		case 9:	// Roller
			configSpecialSkill = SGConfigManager.configSpecialSkill.GetSkillByName("MotorSpecialSkill");
			specialValue1 = configSpecialSkill.kineticDamage + configSpecialSkill.explosiveDamage;
			specialValue2 = configSpecialSkill.durationEffect;
			specialSkillUI.lbSpecial1.text = "Dmg";
			specialSkillUI.lbSpecialValue1.text = specialValue1 + string.Empty;
			specialSkillUI.lbSpecial1.gameObject.SetActive(true);
			specialSkillUI.lbSpecial2.text = "Duration";
			specialSkillUI.lbSpecialValue2.text = specialValue2 + string.Empty;
			specialSkillUI.lbSpecial2.gameObject.SetActive(true);

			attributeID = 313;
			UpdateSpecialSkillInfo(attributeID, _totalBonus, specialSkillUI.lbSpecialValue2, specialValue2);

			specialSkillUI.lbCoolDownValue.text = configSpecialSkill.timeUseCoolDown + string.Empty;
			specialSkillUI.lbChargeTimeValue.text = configSpecialSkill.timeStackCoolDown + string.Empty;
			specialSkillUI.lbMaxStackValue.text = configSpecialSkill.maxStack + string.Empty;
			break;
		}

		// These caption rows are shown after the switch whatever idx was, so they reappear even
		// for an ID with no case.
		specialSkillUI.lbCoolDown.gameObject.SetActive(true);
		specialSkillUI.lbChargeTime.gameObject.SetActive(true);
		specialSkillUI.lbMaxStack.gameObject.SetActive(true);
	}

	/// <summary>
	/// Applies flat, non-percentage bonuses on top of the base text. Group 0 handles 101 (armor)
	/// and 202 (bullet damage), and group 1 handles 301 (max stack) and 303 (charge time). Other
	/// IDs, and sums of exactly zero, leave the base text as it is.
	/// </summary>
	private void UpdateInfo(Dictionary<int, float> _totalBonus) {
		if (_totalBonus == null) {
			return;
		}
		ConfigChipAttributeRecord attributeConfig;
		foreach (var totalBonus in _totalBonus) {
			attributeConfig = SGConfigManager.configChipAttribute.GetChipByID(totalBonus.Key);
			// Attribute 101 reads configStat, so GetBasicInfo must have found stats for this car.
			if (attributeConfig.group == 0) { // Basic stat
				if (totalBonus.Key == 101) {
					if (totalBonus.Value > 0) {
						basicDetailUI.lbArmorValue.text = (configStat.maxHP + totalBonus.Value) + "<color=#00FF01FF>(+" + totalBonus.Value + ")</color>";
					} else if (totalBonus.Value < 0) {
						// A negative value prints its own minus sign, so the markup adds none. For
						// example, maxHP 500 with a sum of -20 displays as "480(-20)" in red.
						basicDetailUI.lbArmorValue.text = (configStat.maxHP + totalBonus.Value) + "<color=#FF0000FF>(" + totalBonus.Value + ")</color>";
					}
				} 
				else if (totalBonus.Key == 202) {
					if (totalBonus.Value > 0) {
						basicDetailUI.lbBulletDmgValue.text = (basicBulletDmgValue + totalBonus.Value) + "<color=#00FF01FF>(+" + totalBonus.Value + ")</color>";
					} else if (totalBonus.Value < 0) {
						basicDetailUI.lbBulletDmgValue.text = (basicBulletDmgValue + totalBonus.Value) + "<color=#FF0000FF>(" + totalBonus.Value + ")</color>";
					}
				} 
			}
			if (attributeConfig.group == 1) { // Basic special skill
				if (totalBonus.Key == 301) {
					if (totalBonus.Value > 0) {
						// Uses configSpecialSkill set by GetSpecialSkilInfo, which runs
						// before this method.
						specialSkillUI.lbMaxStackValue.text = (configSpecialSkill.maxStack + totalBonus.Value) + "<color=#00FF01FF>(+" + totalBonus.Value + ")</color>";
					} else if (totalBonus.Value < 0) {
						specialSkillUI.lbMaxStackValue.text = (configSpecialSkill.maxStack + totalBonus.Value) + "<color=#FF0000FF>(" + totalBonus.Value + ")</color>";
					}
				} 
				else if (totalBonus.Key == 303) {	// Recover 1 stack
					// The colors here are the reverse of the other attributes: an increase in
					// charge time is shown in red and a decrease in green.
					if (totalBonus.Value > 0) {
						specialSkillUI.lbChargeTimeValue.text = (configSpecialSkill.timeStackCoolDown + totalBonus.Value) + "<color=#FF0000FF>(+" + totalBonus.Value + ")</color>";
					} else if (totalBonus.Value < 0) {
						specialSkillUI.lbChargeTimeValue.text = (configSpecialSkill.timeStackCoolDown + totalBonus.Value) + "<color=#00FF01FF>(" + totalBonus.Value + ")</color>";
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns early when the car's chosen attribute has no bonus. Only group-1 attributes change
	/// the text; the bonus is a percentage of defaultValue, except for 312.
	/// </summary>
	private void UpdateSpecialSkillInfo(int attributeID, Dictionary<int, float> _totalBonus, Text lbSpecialSkillValue, float defaultValue) {
		if (_totalBonus == null || !_totalBonus.ContainsKey(attributeID)) {
			return;
		}
		ConfigChipAttributeRecord attributeConfig;
		// The loop stops at the single matching key, which ContainsKey has already confirmed
		// exists.
		foreach (var totalBonus in _totalBonus) {
			if (totalBonus.Key == attributeID) {
				attributeConfig = SGConfigManager.configChipAttribute.GetChipByID(totalBonus.Key);
				if (attributeConfig.group == 1) { // cost in percent
					float bonusValue = 0;
					float totalValue = 0;
					bonusValue = defaultValue * (totalBonus.Value / 100f);
					totalValue = defaultValue + (int)bonusValue;
					lbSpecialSkillValue.text = totalValue + "<color=#00FF01FF>(+" + (int)bonusValue + ")</color>";

					// For every ID except 312, the bonus is shown to two decimals. For example, a
					// default of 4 with a sum of 25 gives a bonus of 1.00, which displays as
					// "5.00(+1.00)".
					if (attributeID != 312) {
						bonusValue = defaultValue * (totalBonus.Value / 100f);
						totalValue = defaultValue + bonusValue;
						lbSpecialSkillValue.text = totalValue.ToString("0.00") + "<color=#00FF01FF>(+" + bonusValue.ToString("0.00") + ")</color>";
					} else if (attributeID == 312) {

						// For 312, the sum is added as flat percentage points instead of being
						// scaled by defaultValue, and both numbers are shown with a "%" sign.
						bonusValue = totalBonus.Value;
						totalValue = defaultValue + bonusValue;
						lbSpecialSkillValue.text = totalValue + "%" + "<color=#00FF01FF>(+" + bonusValue + "%)</color>";
					}
				} 
			}
		}
	}
}
