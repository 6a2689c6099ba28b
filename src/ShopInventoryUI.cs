/*
 * Shows how many loot boxes of each type the player has left, read when the panel is enabled. Each
 * open button is enabled only when its count is above zero. Clicking hides the garage UI and opens
 * up to five boxes of that type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopInventoryUI : MonoBehaviour
{
    private int boxRemainClassic;
    private int boxRemainRare;
    private int boxRemainLevel;


    [Header("Button")]
    public Button buttonOpenClassicBox;
    public Button buttonOpenRareBox;
    public Button buttonOpenLevelUpBox;

    [Header("UI")]
    public Text lbOpenClassicBox;
    public Text lbOpenRareBox;
    public Text lbOpenLevelUpBox;

    void OnEnable()
    {
        CheckRemainCube();
    }

    void CheckRemainCube()
    {
        boxRemainClassic = GetCurrentBoxTypeRemain(LootBoxType.COMMON);
        boxRemainRare = GetCurrentBoxTypeRemain(LootBoxType.RARE);
        boxRemainLevel = GetCurrentBoxTypeRemain(LootBoxType.LEVEL_UP);

        buttonOpenClassicBox.interactable = boxRemainClassic > 0;
        lbOpenClassicBox.text = GetRemainString(boxRemainClassic);
        buttonOpenRareBox.interactable = boxRemainRare > 0;
        lbOpenRareBox.text = GetRemainString(boxRemainRare);
        buttonOpenLevelUpBox.interactable = boxRemainLevel > 0;
        lbOpenLevelUpBox.text = GetRemainString(boxRemainLevel);
    }

    string GetRemainString(int remain)
    {
        // Examples: 0 gives "", 1 gives "1 Kubik left", and 3 gives "3 Kubiks left".
        return (remain <= 0 ? string.Empty : remain + " Kubik") + (remain <= 1 ? string.Empty : "s") + (remain <= 0 ? string.Empty : " left");
    }

    int GetCurrentBoxTypeRemain(LootBoxType type)
    {
        return SGPlayersManager.Instance.PlayerMe.GetBoxRemainByType(type);
    }

    public void OnClickedOpenClassicBox(int amount)
    {
        GarageSceneController.Instance.SetActiveGarageUI(false);
        // The count cached in OnEnable is capped at 5. It is not re-read if the boxes change while
        // the panel stays open.
        OpenCubeUI.OpenCube(LootBoxType.COMMON, Mathf.Min(boxRemainClassic, 5));
    }

    public void OnClickedOpenRareBox(int amount)
    {
        GarageSceneController.Instance.SetActiveGarageUI(false);
        OpenCubeUI.OpenCube(LootBoxType.RARE, Mathf.Min(boxRemainRare, 5));
    }

    public void OnClickedOpenLevelBox(int amount)
    {
        GarageSceneController.Instance.SetActiveGarageUI(false);
        OpenCubeUI.OpenCube(LootBoxType.LEVEL_UP, Mathf.Min(boxRemainLevel, 5));
    }
}
