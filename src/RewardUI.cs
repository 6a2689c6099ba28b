/*
 * Shows reward tabs by index. HideTabs clears them all before SetTabValue reveals each tab in use.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardUI : MonoBehaviour {
	public GameObject[] Tabs;
	public Text[] TextValues;
	public void SetTabValue( int tab, int baseRewardValue, int bonusBoostValue, int memberShipValue ) {
		TextValues[tab].text = string.Empty + baseRewardValue;
		// Bonuses show only when positive, so boost 20 and membership 0 give " (+20)". Only tabs 1
		// and 2 get TabRewardUI bonus text.
		string bonus_boost = ( bonusBoostValue <= 0 ) ? string.Empty : " (+" + bonusBoostValue + ")";
		string bonus_membership = ( memberShipValue <= 0 ) ? string.Empty : " (+" + memberShipValue + ")";
		if ( tab == 1 || tab == 2 ) {
			Tabs[tab].transform.GetComponent<TabRewardUI>().lbExtraValue.text = bonus_boost + bonus_membership;
		}
		Tabs[tab].SetActive( true );
	}

	public void HideTabs() {
		for ( int i = 0; i < Tabs.Length; i++ ) {
			if ( Tabs[i] ) {
				Tabs[i].SetActive( false );
			}
		}
	}
}
