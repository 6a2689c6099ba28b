using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sfs2X.Requests;
using RALNEREX.SFS2X.Network;
using RALNEREX.SFS2X.Message;

/// <summary>
/// The game's SmartFox manager. One object of it lives for the whole run (it survives scene loads)
/// and is reached through Instance; it is null in offline practice. The server host, port and zone
/// are the base's settings. In scene_server_only it is the battle server's connection.
/// </summary>
public class OverloadSFS : SGSFBaseExtensionManager
{
    #region Properties

    public static OverloadSFS Instance { get; private set; }

    /// <summary>
    /// True when the run is the headless battle server (started in scene_server_only).
    /// </summary>
    public static bool isServerHeadless;

    /// <summary>
    /// The UNET battle server of the joined match room, from its "host" and "port" variables.
    /// </summary>
    public static string uServerHost;
    public static int uServerPort;

    private const string DEFAULT_NETWORK_ERROR = "Network Error! Please Re-Login";
    #endregion

    #region Unity

    /// <summary>
    /// A second copy (the login scene loaded again) is destroyed before it makes a client, so the
    /// first one keeps the connection.
    /// </summary>
    public override void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        isServerHeadless = SceneManager.GetActiveScene().name == SceneName.ServerUnet;
        DontDestroyOnLoad(gameObject);

        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
        {
            Instance = null;
        }
    }
    #endregion

    #region Handlers

    /// <summary>
    /// The messages the server pushes: the result of a finished match and daily quest progress.
    /// </summary>
    protected override void InitEventHandlers(Dictionary<SGSFMessageFromServerType, Type> messageFromServer)
    {
        messageFromServer[SGSFMessageFromServerType.REWARD_MATCH] = typeof(MessageResponseRewardMatch);
        messageFromServer[SGSFMessageFromServerType.DAILY_QUEST] = typeof(MessageResponseDailyQuest);
    }

    /// <summary>
    /// Drops what game code subscribed to the listeners, after a failed connection.
    /// </summary>
    public void ResetSubcriber()
    {
        OnExtensionResponseListener = delegate { };
        OnUserExitRoomListener = delegate { };
    }
    #endregion

    #region Session

    /// <summary>
    /// Tells the player the connection failed; closing the message goes back to login.
    /// An empty message shows the default one.
    /// </summary>
    public void ShowNetworkError(string message = DEFAULT_NETWORK_ERROR)
    {
        if (string.IsNullOrEmpty(message))
        {
            message = DEFAULT_NETWORK_ERROR;
        }

        UIManager.ShowMessage(message, "ERROR", MessageBox.Buttons.OK, result =>
        {
            ForceBackToLogin();
            return true;
        });
    }

    /// <summary>
    /// Ends the session: the local player is forgotten, the connection closed, and the login scene
    /// loaded, where the player logs in again (to the host set now, after a change of server).
    /// </summary>
    public void ForceBackToLogin()
    {
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        Disconnect();
        SGSceneManager.LoadLevel(SceneName.Login);
    }

    /// <summary>
    /// Leaves the room joined last (the match room after a battle); nothing without one.
    /// </summary>
    public void LeaveLastJoinedRoom()
    {
        if (SFS != null && SFS.IsConnected && SFS.LastJoinedRoom != null)
        {
            SFS.Send(new LeaveRoomRequest(SFS.LastJoinedRoom));
        }
    }
    #endregion
}
