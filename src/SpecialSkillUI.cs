/*
 * Holds Inspector references for a special-skill panel: caption labels, matching value labels, a
 * content transform and a burn icon, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialSkillUI : MonoBehaviour
{
    [Header("LbText")]
    public Text lbSpecial1;
    public Text lbSpecial2;
    public Text lbSpecial3;
    public Text lbCoolDown;
    public Text lbChargeTime;
    public Text lbMaxStack;
    [Header("lbValue")]
    public Text lbSpecialValue1;
    public Text lbSpecialValue2;
    public Text lbSpecialValue3;
    public Text lbCoolDownValue;
    public Text lbChargeTimeValue;
    public Text lbMaxStackValue;

    public Transform content;
    public Image burnIcon;
}
