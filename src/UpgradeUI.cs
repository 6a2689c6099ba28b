/*
 * Drives the chip detail and upgrade panel. Callers pass a ChipUI into separate methods that set
 * button visibility, the class icon, the upgrade cost, the scrap gained from breaking the chip and
 * the attribute lines. The ChipLevel and RequiredLevel setters also recolor the stars and enable
 * or disable the equip button. GetAttributeUpgradeDetail reads this.ChipLevel rather than the
 * chip's own level, so ChipLevel must be set first. Costs come from SGConfigManager upgrade and
 * break tables, indexed by chip level and split by rarity 1 to 3, and are checked against the
 * local player's coin and scrap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UpgradeUI : MonoBehaviour
{
    public static UpgradeUI Instance;
    public Image chipIcon;
    public Image chipLightray;
    public Image chipLightray2;

    public Text chipName;
    public Text chipStatus;
    public Text chipStatusValue;
    public TextMeshProUGUI chipStatusNextValue;
    public GameObject[] Stars;

    public Text coinRequired;
    public Text scrapRequired;

    public Text lbScrapValue;
    public Text lbRequiredLevel;
    public GameObject coverUpgradeBtnObject;
    public GameObject effectUpgradePrefab;

    public GameObject requiredUpgradeBox;

    public GameObject coinIcon;
    public GameObject scrapIcon;

    public GameObject convertBox;

    public Button upgradeBtn;
    public Button equipBtn;
    public Button convertBtn;

    public Image headerImage;
    public Image footerImage;

    public Image iconClass;

    int chipLevel;
    int requiredLevel;

    /// <summary>
    /// A chip at this level is treated as fully upgraded: no upgrade cost, and attribute lines show
    /// only final values.
    /// </summary>
    const int MAX_LEVEL_CHIP = 10; 

    public int ChipLevel
    {
        get
        {
            return this.chipLevel;
        }
        // Stars below the level turn white and the rest take the disabled color; level 3 lights
        // stars 0 to 2. Zero or negative lights none.
        set
        {
            this.chipLevel = value;
            for (int i = 0; i < Stars.Length; i++)
            {
                if (i <= this.ChipLevel - 1)
                {
                    Stars[i].GetComponent<Image>().color = Color.white;
                }
                else
                {
                    Stars[i].GetComponent<Image>().color = ColorUtils.GetColorByHex(ColorUtils.STAR_DISABLE);
                }
            }
        }
    }

    public int RequiredLevel
    {
        get
        {
            return requiredLevel;
        }
        // The label is cleared and equip re-enabled on every set, so only the current player level
        // decides the outcome. A player below the requirement gets a disabled equip button and a
        // red requirement line.
        set
        {
            requiredLevel = value;
            lbRequiredLevel.text = string.Empty;
            equipBtn.interactable = true;
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level < RequiredLevel)
            {
                equipBtn.interactable = false;
                lbRequiredLevel.text = "<color=#FF0000FF>Required level: " + RequiredLevel + "</color>";
            }
        }
    }

    private void Awake()
    {
        Instance = GetComponent<UpgradeUI>();
    }

    void OnEscapePressed()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Normally returns the record for the chip's current level, since level minus 1 undoes the
    /// plus 1. With 9 records, chip level 4 reads record 4 and chip level 10 is capped to read
    /// record 9.
    /// </summary>
    ConfigUpgradeChipRecord UpgradeChipRequired(ChipUI chipUI)
    {
        int level = chipUI.ChipLevel + 1;
        if (level > SGConfigManager.configUpgradeChip.Records.Count)
        {
            level = SGConfigManager.configUpgradeChip.Records.Count + 1;
        }
        return SGConfigManager.configUpgradeChip.GetConfigByLevel(level - 1);
    }

    /// <summary>
    /// The break table is indexed by the chip's current level, without the cap used for upgrades.
    /// </summary>
    ConfigBreakChipRecord BreakChip(ChipUI chipUI)
    {
        return SGConfigManager.configBreakChip.GetConfigByLevel(chipUI.ChipLevel);
    }

    /// <summary>
    /// Rarity 1, 2 and 3 pick the common, rare and epic scrap columns; any other rarity leaves the
    /// label as it was.
    /// </summary>
    public void GetScrapChipValueByRarity(ChipUI chipUI)
    {
        switch (chipUI.ChipRarity)
        {
            case 1:
                {
                    lbScrapValue.text = BreakChip(chipUI).scrapCommon.ToString();
                    break;
                }
            case 2:
                {
                    lbScrapValue.text = BreakChip(chipUI).scrapRare.ToString();
                    break;
                }
            case 3:
                {
                    lbScrapValue.text = BreakChip(chipUI).scrapEpic.ToString();
                    break;
                }
        }
    }


    /// <summary>
    /// Locked chips hide upgrading, equipping and converting.
    /// </summary>
    public void SetUpButtonAction(ChipUI chipUI)
    {
        upgradeBtn.gameObject.SetActive(!chipUI.IsLocked);

        requiredUpgradeBox.SetActive(!chipUI.IsLocked);

        equipBtn.gameObject.SetActive(!chipUI.IsLocked);

        convertBox.SetActive(!chipUI.IsLocked);

        // At max level the upgrade button is disabled and its first child's Text reads "MAX". The
        // cost labels and icons are cleared.
        if (chipUI.ChipLevel == MAX_LEVEL_CHIP)
        {
            upgradeBtn.interactable = false;
            upgradeBtn.transform.GetChild(0).GetComponent<Text>().text = "MAX";
            coinRequired.text = string.Empty;
            scrapRequired.text = string.Empty;
            coinIcon.SetActive(false);
            scrapIcon.SetActive(false);
        }  
    }
    
    /// <summary>
    /// Classes 2, 3 and 4 get a class sprite; any other class hides the icon.
    /// </summary>
    public void ShowClassOfChip(ChipUI chipUI)
    {
        iconClass.gameObject.SetActive(true);

        switch (chipUI.ChipClass)
        {
            case 2:
                {
                    iconClass.sprite = SpriteRepository.GetCharacterSprite("Assassin");
                    break;
                }
            case 3:
                {
                    iconClass.sprite = SpriteRepository.GetCharacterSprite("Fighter");
                    break;
                }
            case 4:
                {
                    iconClass.sprite = SpriteRepository.GetCharacterSprite("Tanker");
                    break;
                }

            default:
                {
                    iconClass.gameObject.SetActive(false);
                    break;
                }
        }
    }

    public void GetValueChipByRarity(ChipUI chipUI)
    {
        // Colors are reset first, so a red warning from a previously shown chip does not carry
        // over.
        coinRequired.color = Color.white;
        scrapRequired.color = Color.white;

        int rarity = chipUI.ChipRarity;
        switch (rarity)
        {
            case 1:
                {
                    // The same rarity-to-column mapping as the scrap lookup, filling both the coin
                    // and scrap costs.
                    coinRequired.text = UpgradeChipRequired(chipUI).coinCommon.ToString();
                    scrapRequired.text = UpgradeChipRequired(chipUI).scrapCommon.ToString();
                    break;
                }
            case 2:
                {
                    coinRequired.text = UpgradeChipRequired(chipUI).coinRare.ToString();
                    scrapRequired.text = UpgradeChipRequired(chipUI).scrapRare.ToString();
                    break;
                }
            case 3:
                {
                    coinRequired.text = UpgradeChipRequired(chipUI).coinEpic.ToString();
                    scrapRequired.text = UpgradeChipRequired(chipUI).scrapEpic.ToString();
                    break;
                }
        }

        Color red = ColorUtils.GetColorByHex("#FF0000FF");

        // The costs are read back from the label text, which therefore must hold an integer here.
        // Any cost above what the player owns turns red.
        if (int.Parse(coinRequired.text) > Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin)
            coinRequired.color = red;

        if (int.Parse(scrapRequired.text) > Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap)
            scrapRequired.color = red;

        // A chip one level past the upgrade record count has no further requirement, so the box is
        // hidden.
        if (chipUI.ChipLevel == SGConfigManager.configUpgradeChip.Records.Count + 1)
        {
            requiredUpgradeBox.SetActive(false);
        }
    }

    public void GetAttributeUpgradeDetail(ChipUI tempChip)
    {
        chipStatus.text = string.Empty;
        chipStatusValue.text = string.Empty;
        chipStatusNextValue.text = string.Empty;

        var unit = string.Empty;
        char signal;

        // The attribute ids and the chip values are parallel ';'-separated lists: entry i of each
        // describes the same attribute.
        var IdAtrribute = tempChip.ChipData.idAttribute.Split(';');
        var ChipValue = tempChip.ChipData.GetChipValueByLevel(this.ChipLevel).Split(';');
        
        // The next level is ChipLevel + 1 while ChipLevel does not exceed the record count,
        // otherwise 0. Level 3 looks up level 4.
        int nextlevel = 0;
        if (this.ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count)
        {
            nextlevel = this.ChipLevel;
            nextlevel += 1;
        }
        var ChipValueNext = tempChip.ChipData.GetChipValueByLevel(nextlevel).Split(';');

        for (int i = 0; i < IdAtrribute.Length; i++)
        {
            var atrribute = tempChip.GetChipAttributeByID(int.Parse(IdAtrribute[i]));

            // The unit shown is "%" when the attribute's pros text contains one, otherwise
            // nothing.
            if (atrribute.pros.Contains("%"))
                unit = "%";
            else unit = string.Empty;

            float chipvalue;

            // The next-level value is parsed unconditionally, so it must be numeric even when the
            // current value fails to parse.
            float chipvalueNext = float.Parse(ChipValueNext[i]);

            // An attribute whose current value does not parse adds no line at all.
            if (float.TryParse(ChipValue[i], out chipvalue))
            {
                if (this.ChipLevel < MAX_LEVEL_CHIP)
                {
                    // A non-negative value is described by the pros text, a negative one by the
                    // cons text.
                    if (chipvalue >= 0)
                    {
                        // The sign shown is taken from the description text, not from the number,
                        // and the label is the text before that sign. For example, a pros text
                        // "Armor+" gives the label "Armor" and the sign '+'.
                        signal = atrribute.pros.Contains("+") ? '+' : '-';
                        string[] prosString = atrribute.pros.Split(signal);

                        this.chipStatus.text += "<color=#85DB33C8>" + prosString[0] + "</color>\n";
                        this.chipStatusValue.text += string.Empty + signal + chipvalue + unit + "\n";

                        // Locked chips show only current values. Unlocked chips also get the
                        // next-level value, green with "+" when it is non-negative and red with
                        // "-" otherwise.
                        if (!tempChip.IsLocked)
                        {
                            if (chipvalueNext >= 0)
                            {
                                var SignalNextValue = "+";
                                this.chipStatusNextValue.text += "<color=#7CFF00FF><sprite=5 color=#7CFF00FF>" + SignalNextValue + Mathf.Abs(chipvalueNext) + unit + "</color>\n";
                            }
                            else
                            {
                                var SignalNextValue = "-";
                                this.chipStatusNextValue.text += "<color=#FD2C2CFF><sprite=5 color=#FD2C2CFF> " + SignalNextValue + Mathf.Abs(chipvalueNext) + unit + "</color>\n";
                            }
                        }
                    }
                    
                    else 
                    {
                        // The magnitude is shown, and the sign comes from the cons text.
                        chipvalue = Mathf.Abs(chipvalue);
                        signal = atrribute.cons.Contains("+") ? '+' : '-';
                        string[] consString = atrribute.cons.Split(signal);

                        this.chipStatus.text += "<color=#FD2C2CFF>" + consString[0] + "</color>\n";
                        this.chipStatusValue.text += string.Empty + signal + chipvalue + unit + "\n";

                        if (!tempChip.IsLocked)
                        {
                            if (chipvalueNext >= 0)
                            {
                                var SignalNextValue = "+";
                                this.chipStatusNextValue.text += "<color=#7CFF00FF><sprite=5 color=#7CFF00FF>" + SignalNextValue + Mathf.Abs(chipvalueNext) + unit + "</color>\n";
                            }
                            else
                            {
                                var SignalNextValue = "-";
                                this.chipStatusNextValue.text += "<color=#FD2C2CFF><sprite=5 color=#FD2C2CFF> " + SignalNextValue + Mathf.Abs(chipvalueNext) + unit + "</color>\n";
                            }
                        }
                    }
                    
                }
                else
                {
                    // At max level no next value exists, so the current value goes into the
                    // next-value column and chipStatusValue stays empty.
                    if (chipvalue >= 0)
                    {
                        signal = atrribute.pros.Contains("+") ? '+' : '-';
                        string[] prosString = atrribute.pros.Split(signal);

                        this.chipStatus.text += "<color=#85DB33C8>" + prosString[0] + "</color>\n";
                        if (!tempChip.IsLocked)
                            this.chipStatusNextValue.text += string.Empty + signal + chipvalue + unit + "\n";
                    }
                    else
                    {
                        chipvalue = Mathf.Abs(chipvalue);
                        signal = atrribute.cons.Contains("+") ? '+' : '-';
                        string[] consString = atrribute.cons.Split(signal);

                        this.chipStatus.text += "<color=#FD2C2CFF>" + consString[0] + "</color>\n";
                        if (!tempChip.IsLocked)
                            this.chipStatusNextValue.text += string.Empty + signal + chipvalue + unit + "\n";
                    }
                }
            }

        }
    }
}
