/*
 * Holds the coin and exp boost tabs, loading each tab's rate and price from config before their
 * values are set.
 */
using UnityEngine;

public class GetDoubleUI : MonoBehaviour {
	public TabRewardUI TabCoin;
	public TabRewardUI TabExp;

	/// <summary>
	/// Clears any previous extra values and shows both booster buttons each time the panel opens.
	/// </summary>
	void OnEnable() {
		TabExp.boosterBtn.SetActive( true );
		TabCoin.boosterBtn.SetActive( true );
		TabExp.extraValue = 0;
		TabCoin.extraValue = 0;
	}

	public void GetExpPriceInfo() {
		if ( SGConfigManager.configBuyBoostExpItem != null ) {
			ConfigBuyBoostExpItemRecord config = SGConfigManager.configBuyBoostExpItem.GetConfigByID( TabExp.shopID );
			TabExp.extraRate = config.rate;
			TabExp.SetPrice( config.price );
		}
		else {
			// Without the config table, the tab falls back to rate 1.5 and price 50.
			TabExp.extraRate = 1.5f;
			TabExp.SetPrice( 50 );
		}
	}

	public void GetCoinPriceInfo() {
		if ( SGConfigManager.configBuyBoostCoinItem != null ) {
			ConfigBuyBoostCoinItemRecord config = SGConfigManager.configBuyBoostCoinItem.GetConfigByID( TabCoin.shopID );
			TabCoin.extraRate = config.rate;
			TabCoin.SetPrice( config.price );
		}
		else {
			TabCoin.extraRate = 1.5f;
			TabCoin.SetPrice( 50 );
		}
	}

	public void SetValue( int coin, int exp ) {
		TabCoin.SetValue( coin );
		TabExp.SetValue( exp );
	}
}
