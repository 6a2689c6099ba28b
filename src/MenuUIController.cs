/*
 * Garage menu panel with one toggle per sub-panel and buttons for external links. ActiveTab shows
 * each sub-panel whose toggle is on, and the back button hides the menu and restores the garage
 * menu button. The fan page button tries the Facebook app link first and opens the web page if the
 * app did not pause within one second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuUIController : MonoBehaviour
{
    public GameObject newsUI;
    public GameObject mailUI;
    public GameObject helpUI;
    public GameObject settingsUI;
    public GameObject supportUI;
    public GameObject creditUI;
    public GameObject giftCodeUI;

    public GameObject btnBackMenu;

    public Toggle tabNews;
    public Toggle tabMail;
    public Toggle tabHelp;
    public Toggle tabSetting;
    public Toggle tabSupport;
    public Toggle tabCredit;
    public Toggle tabGiftCode;

    /// <summary>
    /// Set by the pause message, then read and reset by OpenFacebookPage to tell whether the app
    /// link opened.
    /// </summary>
    private bool leftApp = false;

    private void OnApplicationPause() {
        leftApp = true;
    }

    public void OnClickedBackMainUI() {
        gameObject.SetActive(false);
        ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
    }

    /// <summary>
    /// Each panel follows its own toggle, so this should run after any tab toggle changes.
    /// </summary>
    public void ActiveTab() {
        newsUI.SetActive(tabNews.isOn);
        mailUI.SetActive(tabMail.isOn);
        helpUI.SetActive(tabHelp.isOn);
        settingsUI.SetActive(tabSetting.isOn);
        supportUI.SetActive(tabSupport.isOn);
        creditUI.SetActive(tabCredit.isOn);
        giftCodeUI.SetActive(tabGiftCode.isOn);
    }

    public void OnClickedBtnFanpage() {
        StartCoroutine(OpenFacebookPage());
    }

    IEnumerator OpenFacebookPage() {
        Application.OpenURL("fb://profile/000000000000000");
        yield return new WaitForSeconds(1);
        // A pause within the last second means the app link took over; otherwise the web page is
        // opened.
        if (leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL("https://www.facebook.com/000000000000000");
        }
    }

    public void OnClickedBtnWebsite() {
        Application.OpenURL("http://game-site.example");
    }

    public void OnClickedBtnReview() {
        // Uses this app's own identifier to open its store page.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
