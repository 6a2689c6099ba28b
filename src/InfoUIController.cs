/*
 * Car detail panel in the garage. On enable it fills class, skill and stat labels for
 * CarListComp.selectedIdxCar from the config tables. When a local player exists, it also adds chip
 * bonuses to those stats, loads chip data into chipListUI and shows the equipped chip icons, two
 * slots per chip type. It listens to two static events: a camera ray hit on the player toggles the
 * chip info tab, and equippable-chip checks recolor that type's plus icons and show or hide the
 * notice marker. SetCharInfo must run before UpdateCharInfo, because the damage bonus is added to
 * the number already written in the label.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoUIController : MonoBehaviour
{
    public Toggle ButtonCarInfo;
    public Toggle ButtonChipInfo;
    public GameObject btnBack;
    public GameObject Noti;
    public GameObject objUnlockMenu;
    public GameObject objUnlockCarMenu;
    public GameObject objBtnToShopPackage;
    public GameObject btnCarStamina;

    [Header("Images|Icons")]
    public Image imgCharClassIcon;
    public Image imgSpecialSkillIcon;
    public Image imgPassiveSkillIcon;
    public Image fillHandling;
    /// <summary>
    /// Fill values are percentages; the Update methods map them onto Image.fillAmount, e.g. 75
    /// gives 0.75.
    /// </summary>
    [Range(1, 100)]
    public int handlingVal = 1;
    public Image fillSpeed;
    [Range(1, 100)]
    public int speedVal = 1;
    public Image fillArmor;
    [Range(1, 100)]
    public int armorVal = 1;
    public Image fillSpecialPowers;
    [Range(1, 100)]
    public int specialPowersVal = 1;

    public Image craftSkinIcon;

    public Image carSkinNameBG;
    public Image fillStamina;

    public Image[] slotIconChipBody;
    public Image[] slotIconChipWeapon;
    public Image[] slotIconChipSpecial;
    public Image[] plusIcon;

    [Header("Texts")]
    public Text lbSpeedValue;
    public Text lbArmorValue;
    public Text lbBulletDmgValue;
    public Text lbFireRateValue;

    public Text lbSpecName;
    public Text lbSpecDescription;
    public Text lbPassiveName;
    public Text lbPassiveDescription;

    public Text lbCarName;
    public Text lbCarSkinName;
    public Text lbCarSkinPros;

    public Text lbRole;

    public Text lbCraftSkin;

    public ChipListUI chipListUI;
    public TotalBonusUI totalBonusUI;
    /// <summary>
    /// Maps attribute ID to bonus amount, as returned by TotalBonusUI.
    /// </summary>
    Dictionary<int, float> _totalBonus;
    public Color[] lbCarSkinNameColor;

    void Start() {
        // Removing first keeps a repeated subscription from doubling the handlers; both events are
        // static, so OnDestroy must unsubscribe too.
        RemoveListeners();
        AddListeners();
    }

    void OnDestroy() {
        RemoveListeners();
    }

    private void OnEnable() {
        // Stat labels are written from config even without a player; chip data and bonuses need
        // PlayerMe.
        SetCharInfo(CarListComp.selectedIdxCar);
        if(SGPlayersManager.Instance.PlayerMe != null){
            lbCraftSkin.text = SGPlayersManager.Instance.PlayerMe.Property.CraftSkin + string.Empty;
            chipListUI.LoadChipData();
            LoadCarChipInfo(CarListComp.selectedIdxCar);
        }
        // Both tabs start closed each time the panel is enabled.
        ButtonCarInfo.isOn = false;
        ButtonChipInfo.isOn = false;
    }

    void AddListeners() {
        CameraOrbit.OnRayCastHit += OnRayCastHit;
        InventoryUI.CheckAnyEquippableChipByTypeResult += CheckEquippableChip;
    }

    void RemoveListeners() {
        CameraOrbit.OnRayCastHit -= OnRayCastHit;
        InventoryUI.CheckAnyEquippableChipByTypeResult -= CheckEquippableChip;
    }

    void CheckEquippableChip(int idx, int chipType, bool result) {
        // Two plus icons per chip type: type 1 uses indices 0 and 1, type 2 uses 2 and 3, and type
        // 3 uses 4 and 5, so plusIcon needs six entries for type 3.
        int idxPlus = (chipType * 2) - 1;
        // Results for other cars are ignored.
        if (idx == CarListComp.selectedIdxCar) {
            Image plusObj = plusIcon[idxPlus];
            Color color = ColorUtils.GetColorByHex(result ? ColorUtils.NORMAL_PLUS_ICON : ColorUtils.STAR_DISABLE);
            plusIcon[idxPlus - 1].color = color;
            plusObj.color = color;
            if (result) {
                Noti.gameObject.SetActive(true);
            } else {
                Noti.gameObject.SetActive(false);
            }
        }
    }

    private void OnClearListSlot() {
        // Assumes each slot array has at least two entries. Sprites are nulled because
        // ShowIconCarChipEquipped treats a null sprite in slot 0 as a free slot.
        for (int i = 0; i < 2; i++) {
            slotIconChipBody[i].gameObject.SetActive(false);
            slotIconChipSpecial[i].gameObject.SetActive(false);
            slotIconChipWeapon[i].gameObject.SetActive(false);
            slotIconChipBody[i].sprite = null;
            slotIconChipSpecial[i].sprite = null;
            slotIconChipWeapon[i].sprite = null;
        }
    }

    private void ShowIconCarChipEquipped() {
        OnClearListSlot();
        int slotIconChipBody_idx = 0;
        int slotIconChipWeapon_idx = 0;
        int slotIconChipSpecial_idx = 0;
        for (int i = 0; i < chipListUI.ListEquippedChip.Count; i++) {
            // Each type restarts at slot 0 and moves to slot 1 only if slot 0 already has a
            // sprite. The first chip of a type goes in slot 0 and every later one in slot 1; types
            // other than 1 to 3 are skipped.
            if (chipListUI.ListEquippedChip[i].ChipType == 1) {
                slotIconChipBody_idx = 0;
                if (slotIconChipBody[slotIconChipBody_idx].sprite != null) {
                    slotIconChipBody_idx++;
                }
                slotIconChipBody[slotIconChipBody_idx].sprite = chipListUI.ListEquippedChip[i].ImgChipIcon.sprite;
                slotIconChipBody[slotIconChipBody_idx].gameObject.SetActive(true);
            } else if (chipListUI.ListEquippedChip[i].ChipType == 2) {
                slotIconChipWeapon_idx = 0;
                if (slotIconChipWeapon[slotIconChipWeapon_idx].sprite != null) {
                    slotIconChipWeapon_idx++;
                }
                slotIconChipWeapon[slotIconChipWeapon_idx].sprite = chipListUI.ListEquippedChip[i].ImgChipIcon.sprite;
                slotIconChipWeapon[slotIconChipWeapon_idx].gameObject.SetActive(true);
            } else if (chipListUI.ListEquippedChip[i].ChipType == 3) {
                slotIconChipSpecial_idx = 0;
                if (slotIconChipSpecial[slotIconChipSpecial_idx].sprite != null) {
                    slotIconChipSpecial_idx++;
                }
                slotIconChipSpecial[slotIconChipSpecial_idx].sprite = chipListUI.ListEquippedChip[i].ImgChipIcon.sprite;
                slotIconChipSpecial[slotIconChipSpecial_idx].gameObject.SetActive(true);
            }
        }
    }

    private void UpdateHandlingValue(int newVal) {
        // E.g. 40 gives a fill of 0.4.
        handlingVal = newVal;
        float value = handlingVal * 0.01f;
        fillHandling.fillAmount = value;
    }

    private void UpdateSpeedValue(int newVal) {
        speedVal = newVal;
        float value = speedVal * 0.01f;
        fillSpeed.fillAmount = value;
    }

    private void UpdateArmorValue(int newVal) {
        armorVal = newVal;
        float value = armorVal * 0.01f;
        fillArmor.fillAmount = value;
    }

    private void UpdateSpecialPowersValue(int newVal) {
        specialPowersVal = newVal;
        float value = specialPowersVal * 0.01f;
        fillSpecialPowers.fillAmount = value;
    }

    public void OnRayCastHit(bool isPlayer) {
        // Only hits on the player flip the chip info tab.
        if (isPlayer) {
            ButtonChipInfo.isOn = !ButtonChipInfo.isOn;
        }
    }

    public void LoadCarChipInfo(int idxChar) {
        // The car ID must be set before InitData, and the icons are drawn from the equipped list
        // that InitData leaves in chipListUI.
        chipListUI.tempCarID = idxChar;
        chipListUI.InitData();
        ShowIconCarChipEquipped();
    }

    public void SetCharInfo(int idxChar) {
        ConfigCharacterRecord charRecord = SGConfigManager.configCharacter.GetCharByID(idxChar);

        if (charRecord != null) {
            imgCharClassIcon.sprite = SpriteRepository.GetCharacterSprite(charRecord.charClass);
            imgSpecialSkillIcon.sprite = SpriteRepository.GetSkillSprite(charRecord.specialSkillIcon);
            imgPassiveSkillIcon.sprite = SpriteRepository.GetSkillSprite(charRecord.passiveSkillIcon);
            craftSkinIcon.gameObject.SetActive(false);
            // Only these three class names color the role label.
            if (charRecord.charClass == "Tanker") {
                lbRole.text = "<color=#2991FFFF>" + charRecord.charClass.ToUpper() + ":</color>";
            } else if (charRecord.charClass == "Fighter") {
                lbRole.text = "<color=#FFCE31FF>" + charRecord.charClass.ToUpper() + ":</color>";
            } else if (charRecord.charClass == "Assassin") {
                lbRole.text = "<color=#FD2929FF>" + charRecord.charClass.ToUpper() + ":</color>";
            }
            lbRole.text += "   <size=30><color=#7BEA21FF>" + charRecord.classSkill + "</color></size>";
            lbSpecName.text = charRecord.specialSkillName;
            lbSpecDescription.text = charRecord.specialSkillDesc;
            lbPassiveName.text = charRecord.passiveSkillName;
            lbPassiveDescription.text = charRecord.passiveSkillDesc;
        }

        ConfigStatsRecord config = SGConfigManager.configStats.GetStatsById(idxChar);
        if (config != null) {
            lbArmorValue.text = config.maxHP + string.Empty;
            lbSpeedValue.text = config.maxSpeed + string.Empty;
        }

        ConfigMainGunRecord configMainGun = SGConfigManager.configMainGun.GetGunByCarID(idxChar);
        if (configMainGun != null) {
            lbBulletDmgValue.text = configMainGun.kineticDamage + string.Empty;
            // Cars 2 and 9 show twice the configured kinetic damage.
            if (idxChar == 2 || idxChar == 9) {
                lbBulletDmgValue.text = (configMainGun.kineticDamage * 2) + string.Empty;
            }
            // Shots per second, truncated: a 0.25 s cooldown gives 4 and 0.3 s gives 3; any result
            // of 0 or less is shown as "Infinity".
            int tmpFireRate = (int)(1 / configMainGun.timeBulletCooldown);
            lbFireRateValue.text = tmpFireRate + string.Empty;
            if (tmpFireRate <= 0) {
                lbFireRateValue.text = "Infinity";
            }
        }

        if(SGPlayersManager.Instance.PlayerMe != null){
            UpdateCharInfo(idxChar, config, configMainGun);
        }
    }

    public void UpdateCharInfo(int idxChar, ConfigStatsRecord configStat, ConfigMainGunRecord configMainGun) {
        // GetEquippedChips must run before GetTotalBonusList for the same car.
        totalBonusUI.GetEquippedChips(idxChar);
        _totalBonus = totalBonusUI.GetTotalBonusList();
        foreach (KeyValuePair<int, float> item in _totalBonus) {
            var chipAttr = SGConfigManager.configChipAttribute.GetChipByID(item.Key);
            // Only group 0 attributes change labels here: 101 sets armor to maxHP plus the bonus,
            // and 202 adds to damage.
            if (chipAttr.group == 0) {
                if (chipAttr.id == 101) {
                    lbArmorValue.text = (configStat.maxHP + item.Value) + string.Empty;
                } else if (chipAttr.id == 202) {
                    // Parses the label, so it builds on the value SetCharInfo wrote, including the
                    // doubling for cars 2 and 9; e.g. "40" plus 5.5 gives 45.5, shown as 45. The
                    // label must hold a number, or Parse throws.
                    var updateDmg = float.Parse(lbBulletDmgValue.text) + item.Value;
                    lbBulletDmgValue.text = (int)updateDmg + string.Empty;
                }
            }
        }
    }

    public void ShowUnlockMenu(bool isActive) {
        objUnlockMenu.gameObject.SetActive(isActive);
    }

    public void SetTrigger(string trigger) {
        var animator = this.GetComponent<Animator>();
        // Skips the trigger when layer 0 is already in a state with that name, so trigger names
        // double as state names and re-clicking does not replay the animation.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(trigger)) {
            animator.SetTrigger(trigger);
        }
    }

    public void ShowStaminaInfo() {
        // Passes the selected car to the stamina dialog.
        UISingleton<UIDialogManager>.Instance.ShowDialog(UIDialogName.StaminaDialog, CarListComp.selectedIdxCar, UIMessageDialogName.None);
    }
}
