/*
 * Holds text labels showing armor, speed, bullet damage and fire rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicDetailUI : MonoBehaviour {

	[Header("LbValue")]
	public Text lbArmorValue;
	public Text lbSpeedValue;
	public Text lbBulletDmgValue;
	public Text lbFireRateValue;
}
