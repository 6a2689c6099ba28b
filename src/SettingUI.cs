/*
 * Settings panel. The music, sound and crosshair buttons show ON or OFF text and sprites, based on
 * the music controller and CustomSetting. In the garage, invite and log-out buttons appear for
 * signed-in Facebook or Google accounts. Logging out or changing server asks for confirmation,
 * deletes stored local keys and sends the player back to login through OverloadSFS. Changing
 * server first requests the server list over HTTP and opens the list dialog, whose OK goes on to
 * OnClickOKChangedServer.
 */
using UnityEngine;
using UnityEngine.UI;
using RALNEREX.UnityPlugin;
using Facebook.Unity;

public class SettingUI : MonoBehaviour
{
    public Sprite SpriteOn;
    public Sprite SpriteOff;
    public Text TextButtonMusic;
    public Text TextButtonSound;
    public Text TextButtonCrosshair;

    public Button ButtonMusic;
    public Button ButtonSound;
    public Button ButtonCrosshair;

    public Button ButtonInvite;
    public Button ButtonLogOut;
    public Button ButtonGoogleLogOut;

    /// <summary>
    /// The invite and log-out buttons are switched on at Start only when this is true. Start never
    /// switches them off.
    /// </summary>
    public bool isInGarage = false;

    private void Start()
    {
        if (FB.IsLoggedIn && isInGarage)
        {
            ButtonInvite.gameObject.SetActive(true);
            ButtonLogOut.gameObject.SetActive(true);
        }

        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // The Google log-out button needs a loaded player and an auth instance that is both
            // connected and signed in.
            if (SGGoogleAuth.Instance != null && SGGoogleAuth.Instance.isApiConnected && SGGoogleAuth.Instance.isSignedIn && isInGarage)
            {
                ButtonGoogleLogOut.gameObject.SetActive(true);
            }
        }

        SetTextMusic();
        SetTextSound();
        SetTextCrosshair();
    }

    public void OnButtonMusicClicked()
    {
        CustomMusicController.instance.ToggleMuteMusic();
        SetTextMusic();
    }

    public void OnButtonSoundClicked()
    {
        CustomMusicController.instance.ToggleMuteSFX();
        SetTextSound();
    }

    public void OnButtonShowCrosshairClicked()
    {
        // Despite its name, this holds the stored shown flag. After negation it is the new shown
        // value. For example, a stored shown flag of true saves false.
        bool isOff = CustomSetting.LoadShowCrosshair();
        isOff = !isOff;

        CustomSetting.SaveShowCrosshair(isOff);
        SetTextCrosshair();
    }

    public void SetTextMusic()
    {
        SetTextButton(ButtonMusic, TextButtonMusic, CustomMusicController.MuteMusic);
    }

    public void SetTextSound()
    {
        SetTextButton(ButtonSound, TextButtonSound, CustomMusicController.MuteSFX);
    }

    public void SetTextCrosshair()
    {
        // CustomSetting stores whether the crosshair is shown, so the value is negated to get the
        // button's off state.
        SetTextButton(ButtonCrosshair, TextButtonCrosshair, !CustomSetting.LoadShowCrosshair());
    }

    public void SetTextButton(Button button, Text text, bool isOff)
    {
        // A single helper serves all three buttons: an off state gives SpriteOff and "OFF",
        // otherwise SpriteOn and "ON".
        string txtStatus = isOff ? "OFF" : "ON";

        button.image.sprite = isOff ? SpriteOff : SpriteOn;
        text.text = txtStatus;
    }

    public void OnLogOutFB()
    {
        // The callback returns true in every branch. Answering No, or not being logged in, just
        // closes the message.
        UIManager.ShowMessage("Are you sure you want to disconnect from Facebook?", string.Empty, MessageBox.Buttons.YesNo, callback =>
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                    // Deletes the stored uid and the selected table skill before returning to
                    // login.
                    SGLocalDataManager.DeleteKey(LocalDataType.uid);
                    SGLocalDataManager.DeleteKey(LocalDataType.SelectedTableSkill);
                    OverloadSFS.Instance.ForceBackToLogin();
                }
            }
            return true;
        });
    }

    public void OnLogOutGoogle()
    {
        UIManager.ShowMessage("Are you sure you want to disconnect from Google?", string.Empty, MessageBox.Buttons.YesNo, callback =>
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                if (SGGoogleAuth.Instance.isSignedIn)
                {
                    // Local data is cleared only after Signout reports success through its
                    // callback.
                    SGGoogleAuth.Instance.Signout(res => 
                    {
                        if (res)
                        {
                            SGLocalDataManager.DeleteKey(LocalDataType.uid);
                            SGLocalDataManager.DeleteKey(LocalDataType.SelectedTableSkill);
                            OverloadSFS.Instance.ForceBackToLogin();
                        }
                    });
                }
            }
            return true;
        });
    }

    public void OnClickedChangeServer()
    {
        UIManager.ShowLoading();
        HttpRequestManager.Instance.SendRequest(new HttpRequestServerList(OverloadSFS.Instance.version), typeof(HttpResponseServerList), (ret) =>
        {
            if (ret != null)
            {
                HttpResponseServerList httpResponse = ret as HttpResponseServerList;
                if (httpResponse.IsOk)
                {
                    var list = httpResponse.data.listServers;
                    ServerInfoParam param = new ServerInfoParam();
                    param.listServerResponse = list;
                    param.lbServerName = null;
                    // The list dialog's OK leads to the confirmation in OnClickOKChangedServer.
                    param.OnClickOk += OnClickOKChangedServer;
                    UISingleton<UIDialogManager>.Instance.ShowDialog(UIDialogName.ListServerDialog, param);
                }
            }
            // Runs for a null response, a failed response and a shown dialog alike, so the loading
            // overlay is always removed.
            UIManager.HideLoading();
        });
    }

    private void OnClickOKChangedServer()
    {
        UIManager.ShowMessage("Your Game Data isn't shared between servers. Do you want to login to the selected Server?", "<color=yellow>Warning</color>", MessageBox.Buttons.OKCancel, (MessageBox.DialogResult cb) =>
        {
            if (cb == MessageBox.DialogResult.Ok)
            {
                UIManager.ShowLoading();
                // The Facebook path returns right after logging out. Unlike OnLogOutFB, it deletes
                // only the selected table skill and keeps the uid.
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                    SGLocalDataManager.DeleteKey(LocalDataType.SelectedTableSkill);
                    OverloadSFS.Instance.ForceBackToLogin();
                    return true;
                }

                // The Google path goes back to login only after a successful Signout. With neither
                // provider signed in, the player is sent straight back to login.
                if (SGGoogleAuth.Instance.isApiConnected && SGGoogleAuth.Instance.isSignedIn)
                {
                    SGGoogleAuth.Instance.Signout(res =>
                    {
                        if (res)
                        {
                            SGLocalDataManager.DeleteKey(LocalDataType.SelectedTableSkill);
                            OverloadSFS.Instance.ForceBackToLogin();
                        }
                    });
                }
                else
                {
                    SGLocalDataManager.DeleteKey(LocalDataType.SelectedTableSkill);
                    OverloadSFS.Instance.ForceBackToLogin();
                }
            }
            return true;
        });
    }
}
