/*
 * Holds the references for one team slot view: a uid plus the character, support skill, nickname
 * and level widgets.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamSlotPrepareUI : MonoBehaviour
{
    public string uid { get; set; }
    public Image imgCharacter;
    public Image imgSupportSkill;
    public Text lbNickname;
    public Text lbLevel;
}
