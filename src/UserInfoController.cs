/*
 * Garage controller that opens the shop on a requested tab and fills in the player profile dialog.
 * A static Instance holds the first instance to wake. OnClickedActionButton maps a toggle name to
 * a shop tab index and switches the top menu to index 0. It then shows the shop and the back
 * button, hides the menu button and makes only the shop canvas non-interactable before notifying
 * the garage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserInfoController : MonoBehaviour
{
    private static UserInfoController instance;
    public CustomToggleUI shopToggleUI;
    public CanvasGroup shopUICanvas, skillUICanvas, inventoryUICanvas, rankingUIBtn;
    public GameObject btnBackInventory, btnMenu;

    public static UserInfoController Instance
    {
        get
        {
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    private void Awake()
    {
        // Only the first Awake sets Instance; later objects leave it unchanged. The public setter
        // can still replace it.
        if (instance == null)
        {
            instance = this;
        }
    }

    public void OnClickedActionButton(string _name)
    {
        // Tab indexes do not follow the case order: Kubik is 0, Gem 1, Coin 2, boost exp 3, boost
        // coin 4, package 5 and membership 6. An unknown name leaves the tab as it is, but the
        // shop still opens below.
        switch (_name)
        {
            case "ToggleKubik":
                shopToggleUI.ActiveTabByNumber(0);
                break;
            case "ToggleCoin":
                shopToggleUI.ActiveTabByNumber(2);
                break;
            case "ToggleGem":
                shopToggleUI.ActiveTabByNumber(1);
                break;
            case "ToggleBoostExp":
                shopToggleUI.ActiveTabByNumber(3);
                break;
            case "ToggleBoostCoin":
                shopToggleUI.ActiveTabByNumber(4);
                break;
			case "TogglePackage":
                shopToggleUI.ActiveTabByNumber(5);
                break;
            case "ToggleMembership":
                shopToggleUI.ActiveTabByNumber(6);
                break;
            default:
                break;
        }
        CustomButtonToggleUI.MenuChanged.Invoke(0);
        shopToggleUI.gameObject.SetActive(true);
        btnBackInventory.gameObject.SetActive(true);
        btnMenu.gameObject.SetActive(false);
        shopUICanvas.interactable = false;
        skillUICanvas.interactable = true;
        inventoryUICanvas.interactable = true;
        rankingUIBtn.interactable = true;
        GarageSceneController.Instance.OnClickedMenuButtons();
    }

    public void OnClickedPlayerProfileBtn()
    {
        string matches = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.MatchesPlayed.ToString();
        string wins = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.MatchesWin.ToString();
        string highestKillstreak = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.KillStreak.ToString();
        string kills = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountKill.ToString();
        string deaths = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountDead.ToString();
        string assists = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountAssist.ToString();
        // The statistics are read into strings first. The dialog is shown before
        // PlayerProfileUI.Instance fills in the performance, the player info and the most played
        // character.
        UIManager.ShowDialog(UIDialogName.PlayerProfile, null);
        PlayerProfileUI.Instance.SetPerformance(matches, wins, highestKillstreak, kills, deaths, assists);
        PlayerProfileUI.Instance.SetPlayerInfo();
        PlayerProfileUI.Instance.ShowMostCharacterPlayed();
    }
}
