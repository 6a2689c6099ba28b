/*
 * A play-mode menu in the garage scene that sends button clicks either to other garage panels or
 * to SmartFox extension requests. It caches the SmartFox client in Awake and shows its back button
 * only while it is enabled. Each network request carries the selected car index and the chosen
 * support skill id. Quick play shares an isRequestQuickPlay flag with the garage's quick-play
 * panel, so a second request is refused while one is pending. Once the player's match count
 * reaches the daily limit, quick play is sent only after the player answers Yes in a confirmation
 * box.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

public class PlayModeUI : MonoBehaviour
{
    public GameObject btnBackPlayMode;
    public Image imgTeamDeathmatch;
    public Image imgIconTeamDeathmatch;
    public Text lbTeamDeatchmatch;
    public Image imgPractice;
    public Image imgIconPractice;
    public Text lbPractice;

    /// <summary>
    /// Cached once in Awake; if it is null, team deathmatch shows a network error instead of
    /// sending.
    /// </summary>
    private Sfs2X.SmartFox sfs;

    // Use this for initialization
    void Awake () {

        sfs = OverloadSFS.Instance.SFS;

    }

    private void OnEnable()
    {
        // Turned back on here because the custom-room path turns camera orbit off before hiding
        // this panel.
        ManualSingletonMono<GarageSceneController>.Instance.cameraOrbit.enabled = true;
        btnBackPlayMode.SetActive(true);
    }

    private void OnDisable()
    {
        btnBackPlayMode.SetActive(false);
    }

    public void OnClickedBtnCustom()
    {
        ManualSingletonMono<GarageSceneController>.Instance.listCustomRoomUI.gameObject.SetActive(true);
        ManualSingletonMono<GarageSceneController>.Instance.cameraOrbit.enabled = false;
        gameObject.SetActive(false);
    }

    public void OnClickedTeamDeathmatch()
    {
        // Unlike quick play, this path sets no pending flag, so each click sends its own
        // createCustomRoom request.
        ISFSObject dataSent = new SFSObject();
        dataSent.PutInt("TypeRoom", 1);
        dataSent.PutInt("car_chosen", CarListComp.selectedIdxCar);
        dataSent.PutInt("support_skill", SkillListComp.idSkillChosen);

        var quickPlayRequest = new ExtensionRequest("createCustomRoom", dataSent);
        if (sfs != null)
        {
            sfs.Send(quickPlayRequest);
        }
        else
        {
            OverloadSFS.Instance.ShowNetworkError(string.Empty);
        }
    }

    public void OnClickedQuickPlay()
    {
        // For example, with LimitMatches 5 and LIMIT_MATCHES 5 the >= picks the confirmation
        // branch, while 4 sends at once.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LimitMatches
            >= ManualSingletonMono<GarageSceneController>.Instance.LIMIT_MATCHES)
        {
            UIManager.ShowMessage("You'll Get No Coin and EXP from Battles.\nBattle anyway?",
                "Daily Limit Reached", MessageBox.Buttons.YesNo,
                callback =>
                {
                    if (callback == MessageBox.DialogResult.Yes)
                    {
                        // The pending check runs inside the callback, so a request started while
                        // the box was open still blocks this one.
                        if (ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay)
                        {
                            Debug.Log("isRequestQuickPlay");
                            return true;
                        }
                        ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay = true;
                        ManualSingletonMono<GarageSceneController>.Instance.SetActiveBackButton(GarageSceneController.BackButtonMode.Enable);

                        ISFSObject dataSent = new SFSObject();
                        dataSent.PutInt("car_chosen", CarListComp.selectedIdxCar);
                        dataSent.PutInt("support_skill", SkillListComp.idSkillChosen);

                        var quickPlayRequest = new ExtensionRequest("quickPlay", dataSent);
                        // Reads the live client from OverloadSFS instead of the cached sfs field.
                        if (OverloadSFS.Instance.SFS != null)
                        {
                            OverloadSFS.Instance.SFS.Send(quickPlayRequest);
                        }
                        else
                        {
                            OverloadSFS.Instance.ShowNetworkError(string.Empty);
                        }
                    }

                    // The callback returns true whether the answer was Yes or No.
                    return true;
                });
        }
        else
        {
            if (ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay)
            {
                Debug.Log("isRequestQuickPlay");
                return;
            }
            // Set before sending, so a quick second click returns at the check above.
            ManualSingletonMono<GarageSceneController>.Instance.quickPlayUI.isRequestQuickPlay = true;
            ManualSingletonMono<GarageSceneController>.Instance.SetActiveBackButton(GarageSceneController.BackButtonMode.Enable);

            ISFSObject dataSent = new SFSObject();
            dataSent.PutInt("car_chosen", CarListComp.selectedIdxCar);
            dataSent.PutInt("support_skill", SkillListComp.idSkillChosen);

            var quickPlayRequest = new ExtensionRequest("quickPlay", dataSent);
            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(quickPlayRequest);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
    }

    public void OnClickedPracticeMode()
    {
        // The mode is stored on the controller before the prepare-battle panel is shown, so that
        // panel sees Practice.
        ManualSingletonMono<GarageSceneController>.Instance.currentGameMode = GameMode.Practice;

        ManualSingletonMono<GarageSceneController>.Instance.prepareBattleUI.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OnCloseGameMode()
    {
        // Restores the main garage UI and the skin unlock button before hiding this panel.
        ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
        ManualSingletonMono<GarageSceneController>.Instance.mainGarageUI.SetActive(true);
        ManualSingletonMono<GarageSceneController>.Instance.characterList.SetActive(true);
        ManualSingletonMono<GarageSceneController>.Instance.OnShowUnlockSkinButton();
        gameObject.SetActive(false);
    }
}
