/*
 * On enable, shows the gem and craft costs of the selected skin and decides whether the two buy
 * buttons can be used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockSkinUI : MonoBehaviour
{
    public SkinListComp skinListComp;
    public Text valueGem;
    public Text valueCraftSkin;
    public Button gemBtn;
    public Button craftBtn;
    
    private void OnEnable()
    {
        valueGem.text = skinListComp.GetValueAmountBuySkin(ValueBuySKinType.GEM).ToString();
        valueCraftSkin.text = skinListComp.GetValueAmountBuySkin(ValueBuySKinType.CRAFT).ToString();
        //Khi mua skin co level require ma user chua du level -> Khong cho mua
        gemBtn.interactable = true;
        // Both buttons start enabled. They are restricted only when the player is not renting and
        // StrCarID does not contain the selected car id as text.
        craftBtn.interactable = true;
        if (!Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsRentCar)
        {
            if(!Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID.Contains($"{CarListComp.selectedIdxCar}"))
            {
                // The car counts as locked while the parent of its level-unlock label is active.
                // Buying then needs both a player level of at least levelUnlock and no lock shown.
                var lockobj = CarListComp.Instance.GetCarItemByID(CarListComp.selectedIdxCar).lbLevelUnlock.transform.parent.gameObject.activeSelf;
                var configCharacterRecord = SGConfigManager.configCharacter.GetCharByID(CarListComp.selectedIdxCar);
                gemBtn.interactable = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level >= configCharacterRecord.levelUnlock && !lockobj;
                craftBtn.interactable = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level >= configCharacterRecord.levelUnlock && !lockobj;
            }
        }
    }
}
