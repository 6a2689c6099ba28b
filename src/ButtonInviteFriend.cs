/*
 * Sends an in-app friend invite through the Facebook SDK when its button is pressed. The click
 * initializes the SDK if needed, and InitFacebook then activates the app and, once logged in,
 * calls CallAppRequest to open the request dialog. A player who is not logged in is asked to log
 * in with publish permissions first. While the SDK hides the game, time is paused and restored
 * afterward.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class ButtonInviteFriend : MonoBehaviour
{
    public string dialogTitle = "Overload";
    public string inviteMessage = "This game is awesome";

    public List<string> FriendIDs = new List<string>();

    /// <summary>
    /// The selector offers both friends who already use the app and those who do not.
    /// </summary>
    public List<object> FriendSelectorFilters = new List<object>
    {
        "app_users",
        "app_non_users",
    };
    public string FriendSelectorData = "{}";

    public List<string> FriendSelectorExcludeIds = new List<string>
    {
        ""
    };
    private List<string> publicPermissions = new List<string>()
    {
        "publish_actions"
    };

    void CallAppRequest()
    {
        // Errors are logged and end the callback; otherwise the raw result is logged and a true
        // cancelled entry, when present, ends it as well.
        FB.AppRequest(inviteMessage, filters: FriendSelectorFilters, title: dialogTitle,
            callback: delegate (IAppRequestResult result)
            {
                if (result.Error != null)
                {
                    Debug.Log("Invite[result.Error]: " + result.Error);
                    return;
                }
                Debug.Log("Invite[result.Text]: " + result.RawResult);
                var DictResult = result.ResultDictionary as Dictionary<string, object>;

                if (DictResult.ContainsKey("cancelled"))
                {
                    bool cancelled = (bool)DictResult["cancelled"];
                    if (cancelled)
                    {
                        return;
                    }
                }
            });
    }
    public void OnButtoninviteClicked()
    {
        // FB.Init calls InitFacebook when it finishes, so both branches reach the same login and
        // request path.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitFacebook, OnHideUnity, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            InitFacebook();
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        // A time scale of 0 freezes gameplay while the SDK covers the game; 1 restores normal
        // speed.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    void InitFacebook()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Init FB success, Logged in =" + FB.IsLoggedIn);
            if (FB.IsLoggedIn)
            {
                Debug.Log("Logged in FB");
                CallAppRequest();
            }
            else
            {
                Debug.Log("Log in");
                // CallAppRequest runs from the login callback, after the login flow returns.
                FB.LogInWithPublishPermissions(publicPermissions, delegate (ILoginResult callback) {
                    Debug.Log("Log in success!");
                    CallAppRequest();
                });
            }
        }
    }
}
