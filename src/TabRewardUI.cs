/*
 * Shows one reward tab: the base value, a preview of base times extraRate, the price, and the
 * granted extra value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabRewardUI : MonoBehaviour {
	[Header( "Values" )]
	public int shopID;
	public int extraValue;

	[Header( "Value Texts" )]
	public Text lbCurrentValue;
	public Text lbExtraValue;

	[Header( "Prices" )]
	public Text TextPrice;

	[Header( "Objects" )]
	public GameObject arrow;
	public GameObject boosterBtn;

	int baseValue;
	public float extraRate = 2;
	public int BaseValue {
		get {
			return baseValue;
		}
		set {
			baseValue = value;
			lbCurrentValue.text = string.Empty + baseValue;
		}
	}

	public void SetPrice( int price ) {
		TextPrice.text = string.Empty + price;
	}

	/// <summary>
	/// The preview is floored, so 100 at rate 1.5 shows 150. Set extraRate before calling this.
	/// </summary>
	public void SetValue( int currentValue ) {
		BaseValue = currentValue;
		lbExtraValue.text = string.Empty + Mathf.FloorToInt( currentValue * extraRate );
		arrow.SetActive( true );
		boosterBtn.SetActive( true );
	}

	public void GetReward() {
		lbExtraValue.text = string.Empty;
		arrow.SetActive( false );
		boosterBtn.SetActive( false );
	}

	/// <summary>
	/// Returns base plus extraValue, which GetDoubleUI resets to zero on open and ExpUI sets after
	/// a successful boost.
	/// </summary>
	public int GetBonusReward() {
		return baseValue + extraValue;
	}
}
