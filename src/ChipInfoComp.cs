/*
 * Shows a chip's name, icon and level stars, and opens or closes a detail panel that copies the
 * name and the strChipAttribute text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChipInfoComp : MonoBehaviour
{
    public string strChipAttribute { get; set; }

    public Text lbChipName;
    public Image iconChip;
    public Image StarFill;

    [Header("Chip Detail Attribute")]
    public GameObject chipDetailPanel;
    public Text lbChipDetailName;
    public Text lbChipDetailAttribute;

    public void ShowChipIconLevel(int level)
    {
        // Fill is level over the upgrade record count plus one; with 4 records, level 2 fills 2/5
        // = 0.4.
        StarFill.fillAmount = (float)(level) / (float)(SGConfigManager.configUpgradeChip.Records.Count + 1);
    }

    public void ShowChipDetail()
    {
        chipDetailPanel.SetActive(true);
        lbChipDetailName.text = lbChipName.text;
        lbChipDetailAttribute.text = strChipAttribute;
    }

    public void HideChipDetail()
    {
        chipDetailPanel.SetActive(false);
    }
}
