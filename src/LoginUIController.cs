using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Facebook.Unity;
using RALNEREX.SFS2X.Network;
using RALNEREX.UnityPlugin;

/// <summary>
/// The login screen. Start begins the content download (ProcessDownloadAsset on the same object),
/// which calls CheckAutoLogin when both packages are in: a stored login (a Facebook or Google
/// session, or the uid kept in local data) logs in at once, else the login choices are shown.
/// Every login goes the same way: connect to the chosen server, log in to the zone with the uid as
/// the user name, send the matching LoginVia request, fill PlayerMe from its user data and load the
/// garage. An account without a nickname yet first chooses one (RegisterNewUser), whose answer goes on
/// as a login's. Offline play loads the garage with neither connection nor player.
/// </summary>
public class LoginUIController : MonoBehaviour
{
    public enum LoginType
    {
        Guest,
        Facebook,
        Google,
        Username,
    }

    #region VARIABLE

    [Header("UIs")]
    public GameObject loginPanel;
    public GameObject registerPanel;

    [Header("Texts")]
    public Text lbServerName;
    public InputField inputUsername;
    public InputField inputNickname;

    /// <summary>
    /// The social ids of the login in progress; SetUserDataFromLogin copies them to PlayerMe.
    /// </summary>
    [HideInInspector]
    public string fbid = string.Empty;
    [HideInInspector]
    public string googleId = string.Empty;

    private LoginType loginType;
    private string uid;
    private SmartFox sfs;
    private List<string> publicPermissions = new List<string>()
    {
        "publish_actions"
    };
    #endregion

    #region Unity

    /// <summary>
    /// The listeners go on the connection that lives across scenes, so OnDestroy takes them off
    /// again before the next scene.
    /// </summary>
    void Start()
    {
        sfs = OverloadSFS.Instance.SFS;
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);

        loginPanel.SetActive(false);
        LoadServerSelected();

        // Both sign-in services start now, so a kept session is known when the download ends.
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        if (SGGoogleAuth.Instance != null)
        {
            SGGoogleAuth.Instance.InitApi();
        }

        StartCoroutine(GetComponent<ProcessDownloadAsset>().Download());
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
        }
    }
    #endregion

    #region Server

    /// <summary>
    /// The server saved by ListServerDialog is used again; without one, the connection settings of
    /// OverloadSFS stay.
    /// </summary>
    private void LoadServerSelected()
    {
        string host = SGLocalDataManager.LoadData<string>(LocalDataType.ServerHostSelected);
        if (!string.IsNullOrEmpty(host))
        {
            OverloadSFS.Instance.host = host;
            OverloadSFS.Instance.port = SGLocalDataManager.LoadData<int>(LocalDataType.ServerPortSelected);
            OverloadSFS.Instance.zone = SGLocalDataManager.LoadData<string>(LocalDataType.ServerZoneSelected);
        }
    }

    /// <summary>
    /// Asks for the server list of this client version and shows it; the dialog saves the choice
    /// and writes its name into lbServerName.
    /// </summary>
    public void OnClickedChooseServer()
    {
        UIManager.ShowLoading();
        HttpRequestManager.Instance.SendRequest(new HttpRequestServerList(OverloadSFS.Instance.version), typeof(HttpResponseServerList), (ret) =>
        {
            UIManager.HideLoading();
            // A failed request comes back as a plain HttpResponseBase, so the cast gives null.
            HttpResponseServerList httpResponse = ret as HttpResponseServerList;
            if (httpResponse == null)
            {
                UIManager.ShowMessage("Failed to contact server");
            }
            else if (httpResponse.IsVersionMisMatch)
            {
                UIManager.ShowMessage("New version is available. Please update to play!");
            }
            else if (httpResponse.IsMaintain)
            {
                UIManager.ShowMessage("Maintenance Server");
            }
            else if (httpResponse.IsOk)
            {
                ServerInfoParam param = new ServerInfoParam();
                param.listServerResponse = httpResponse.data.listServers;
                param.lbServerName = lbServerName;
                UIManager.ShowDialog(UIDialogName.ListServerDialog, param);
            }
        });
    }
    #endregion

    #region Login choices

    /// <summary>
    /// Called by ProcessDownloadAsset once the content is in. A Facebook session comes first, then
    /// a Google one, then the uid of an earlier login (a guest, or the account a username or a
    /// server change pointed to).
    /// </summary>
    public void CheckAutoLogin()
    {
        if (FB.IsLoggedIn)
        {
            OnClickedLoginFB();
        }
        else if (SGGoogleAuth.Instance != null && SGGoogleAuth.Instance.isSignedIn && SGGoogleAuth.Instance.account != null)
        {
            googleId = SGGoogleAuth.Instance.account.id;
            Login(LoginType.Google);
        }
        else if (!string.IsNullOrEmpty(SGLocalDataManager.LoadData<string>(LocalDataType.uid)))
        {
            Login(LoginType.Guest);
        }
        else
        {
            loginPanel.SetActive(true);
        }
    }

    public void OnClickedLoginGuest()
    {
        fbid = string.Empty;
        googleId = string.Empty;
        Login(LoginType.Guest);
    }

    /// <summary>
    /// The Facebook id comes with the login result; a cancelled login leaves the choices as they
    /// are.
    /// </summary>
    public void OnClickedLoginFB()
    {
        FB.LogInWithPublishPermissions(publicPermissions, delegate (ILoginResult result)
        {
            if (result.Cancelled)
            {
                return;
            }
            if (!string.IsNullOrEmpty(result.Error) || !result.ResultDictionary.ContainsKey("user_id"))
            {
                UIManager.ShowMessage("Can't log in with Facebook");
                return;
            }
            fbid = result.ResultDictionary["user_id"].ToString();
            googleId = string.Empty;
            Login(LoginType.Facebook);
        });
    }

    /// <summary>
    /// Sign-in needs the Google API, which answers InitApi (called in Start) only on a device with
    /// Google Play services.
    /// </summary>
    public void OnClickedLoginGoogle()
    {
        if (SGGoogleAuth.Instance == null || !SGGoogleAuth.Instance.isApiConnected)
        {
            UIManager.ShowMessage("Google Play services are not available");
            return;
        }
        // Signin does not call back for an account already signed in.
        if (SGGoogleAuth.Instance.isSignedIn)
        {
            OnGoogleSignin(true);
            return;
        }
        SGGoogleAuth.Instance.Signin(OnGoogleSignin);
    }

    private void OnGoogleSignin(bool result)
    {
        if (!result || SGGoogleAuth.Instance.account == null)
        {
            UIManager.ShowMessage("Can't sign in with Google");
            return;
        }
        fbid = string.Empty;
        googleId = SGGoogleAuth.Instance.account.id;
        Login(LoginType.Google);
    }

    /// <summary>
    /// The server answers a username with the uid of its account, which then logs in as a guest.
    /// </summary>
    public void OnClickedLoginUsername()
    {
        if (string.IsNullOrEmpty(inputUsername.text))
        {
            return;
        }
        fbid = string.Empty;
        googleId = string.Empty;
        Login(LoginType.Username);
    }

    /// <summary>
    /// Goes to the garage with neither connection nor player: practice only, with the tables the
    /// caller has loaded from the build.
    /// </summary>
    public void OnClickedOffline()
    {
        SGSceneManager.LoadLevel(SceneName.Garage);
    }

    /// <summary>
    /// The chosen nickname goes with the social ids and the platform of the login in progress.
    /// </summary>
    public void OnClickedRegister()
    {
        string refusal = SGConfigManager.configBadNickname.CheckNickname(inputNickname.text);
        if (refusal != null)
        {
            UIManager.ShowMessage(refusal, "Error");
            return;
        }
        registerPanel.SetActive(false);
        UIManager.ShowLoading();
        OverloadSFS.Instance.Request<RegisterNewUserResponse>(new RegisterNewUserRequest(inputNickname.text, fbid, googleId, Application.platform.ToString(), Application.systemLanguage.ToString()), (res, state, unit) =>
        {
            if (CheckResponse(res, state))
            {
                OnUserData(res.nickname, res.userdata);
            }
        });
    }

    /// <summary>
    /// The account has another uid (the server's answer to a Facebook, Google or username login,
    /// or a user data whose UID differs): it is kept and the same login runs again under it.
    /// </summary>
    public void Relogin(string newUid)
    {
        SGLocalDataManager.SaveData<string>(LocalDataType.uid, newUid);
        Login(loginType);
    }
    #endregion

    #region Login

    /// <summary>
    /// A device without a stored uid gets a new one, which becomes its user name on the server.
    /// Already logged in (a relogin), the user logs out first and OnLogout logs in again.
    /// </summary>
    private void Login(LoginType type)
    {
        loginType = type;
        uid = SGLocalDataManager.LoadData<string>(LocalDataType.uid);
        if (string.IsNullOrEmpty(uid))
        {
            uid = System.Guid.NewGuid().ToString();
        }

        loginPanel.SetActive(false);
        UIManager.ShowLoading();
        if (!sfs.IsConnected)
        {
            OverloadSFS.Instance.Connect();
        }
        else if (sfs.MySelf != null)
        {
            OverloadSFS.Instance.Logout();
        }
        else
        {
            SendLoginRequest();
        }
    }

    private void SendLoginRequest()
    {
        sfs.Send(new LoginRequest(uid, string.Empty, OverloadSFS.Instance.zone));
    }

    private void OnConnection(BaseEvent evt)
    {
        if ((bool)evt.Params["success"])
        {
            SendLoginRequest();
        }
        else
        {
            OverloadSFS.Instance.ResetSubcriber();
            ShowLoginError("Can't connect to the server!\nPlease check your network and try again!");
        }
    }

    private void OnLogout(BaseEvent evt)
    {
        SendLoginRequest();
    }

    private void OnLoginError(BaseEvent evt)
    {
        ShowLoginError("Login failed: " + (string)evt.Params["errorMessage"]);
    }

    /// <summary>
    /// The uid is kept once the server has taken it, and PlayerMe exists before the game login,
    /// whose answer fills it.
    /// </summary>
    private void OnLogin(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Debug.Log("User " + user.Name + " login SFS Success!");
        SGLocalDataManager.SaveData<string>(LocalDataType.uid, uid);
        Singleton<SGPlayersManager>.Instance.CreatePlayerMe(user, uid, user.Name, fbid, googleId, 0);

        string language = Application.systemLanguage.ToString();
        switch (loginType)
        {
            case LoginType.Facebook:
                OverloadSFS.Instance.Request<LoginViaFBResponse>(new LoginViaFBRequest(fbid, language), (res, state, unit) =>
                {
                    if (CheckResponse(res, state))
                    {
                        if (res.ErrorCode == SGSFErrorCode.CHANGE_UID) Relogin(res.uid);
                        else OnUserData(res.nickname, res.userdata);
                    }
                });
                break;
            case LoginType.Google:
                OverloadSFS.Instance.Request<LoginViaGoogleResponse>(new LoginViaGoogleRequest(googleId, language), (res, state, unit) =>
                {
                    if (CheckResponse(res, state))
                    {
                        if (res.ErrorCode == SGSFErrorCode.CHANGE_UID) Relogin(res.uid);
                        else OnUserData(res.nickname, res.userdata);
                    }
                });
                break;
            case LoginType.Username:
                OverloadSFS.Instance.Request<LoginViaUsernameResponse>(new LoginViaUsernameRequest(inputUsername.text), (res, state, unit) =>
                {
                    if (CheckResponse(res, state))
                    {
                        loginType = LoginType.Guest;
                        Relogin(res.uid);
                    }
                });
                break;
            default:
                OverloadSFS.Instance.Request<LoginViaGuessResponse>(new LoginViaGuessRequest(language), (res, state, unit) =>
                {
                    if (CheckResponse(res, state))
                    {
                        OnUserData(res.nickname, res.userdata);
                    }
                });
                break;
        }
    }

    /// <summary>
    /// True for an answer to go on with: no error, or CHANGE_UID (the account's uid). Anything else
    /// (a timeout, an error code) is shown.
    /// </summary>
    private bool CheckResponse(SGSFBaseResponse res, SGSFRequestUnit.State state)
    {
        if (state != SGSFRequestUnit.State.Completed || res == null)
        {
            ShowLoginError("Network Error! Please try again");
            return false;
        }
        if (res.ErrorCode != SGSFErrorCode.NONE && res.ErrorCode != SGSFErrorCode.CHANGE_UID)
        {
            ShowLoginError(string.Format("Something went wrong (ErrorCode = {0})", (int)res.ErrorCode));
            return false;
        }
        return true;
    }

    /// <summary>
    /// A player who has not played the city tutorial (step 0) starts there; the tutorial saves step
    /// 1 and goes on to the garage itself. An empty nickname is an account that has none yet.
    /// </summary>
    private void OnUserData(string nickname, ISFSObject userdata)
    {
        string loginUid = uid;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname = nickname;
        if (!Singleton<SGPlayersManager>.Instance.PlayerMe.SetUserDataFromLogin(userdata, this))
        {
            // Bad data has shown its error, which leads back to login; another uid has started
            // a relogin, which keeps the loading shown.
            if (uid == loginUid)
            {
                UIManager.HideLoading();
            }
            return;
        }

        UIManager.HideLoading();
        if (string.IsNullOrEmpty(nickname))
        {
            registerPanel.SetActive(true);
            return;
        }
        OpenCubeUI.isFromLoginScene = true;
        SGSceneManager.LoadLevel(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial == 0 ? SceneName.Tutorial_City : SceneName.Garage);
    }

    /// <summary>
    /// The player stays on the login screen, with neither connection nor player, so any choice
    /// (offline too) starts clean.
    /// </summary>
    private void ShowLoginError(string message)
    {
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        OverloadSFS.Instance.Disconnect();
        UIManager.HideLoading();
        loginPanel.SetActive(true);
        UIManager.ShowMessage(message, "Error");
    }
    #endregion
}
