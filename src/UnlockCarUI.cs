/*
 * On enable, shows the gem and coin prices of the car selected in CarListComp, read from the
 * purchase config by that id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockCarUI : MonoBehaviour
{
    public Text valueGem;
    public Text valueCoin;
    private ConfigPurchaseCarRecord configPurchaseCar;

    private void OnEnable()
    {
        configPurchaseCar = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(CarListComp.selectedIdxCar);
        valueGem.text = configPurchaseCar.gemCost + "";
        valueCoin.text = configPurchaseCar.coinCost + "";
    }
}
