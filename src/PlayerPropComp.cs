/*
 * Holds references to the labels and images that show the player's currencies, experience, level
 * and membership.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPropComp : MonoBehaviour
{
    public Text lbCoin;
    public Text lbGem;
    public Text lbExp;
    public Text lbLevel;
    public Text lbScraftSkin;
    public Text lbScrap;
    public Image fillEXP;
    public Image iconMembership;
}
