/*
 * Toggles the in-game options menu, toggles sound, and quits to the garage scene, first leaving
 * the room and tearing down the network session in online play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class GameOptionUI : MonoBehaviour
{
    public GameObject menuObject;

    #region MonoBehaviour Methods
    // Use this for initialization
    void Start()
    {
        RemoveListeners();
        AddListeners();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }
    #endregion

    #region Private Method
    void AddListeners()
    {

    }

    void RemoveListeners()
    {

    }
    #endregion

    #region Public Method
    public void ShowOption()
    {
        // No toggle while any other dialog is open.
        if (UIManager.Instance.isAnyDialogShown())
            return;

        if (menuObject.activeSelf)
        {
            menuObject.SetActive(false);
        }
        else
        {
            menuObject.SetActive(true);
        }
    }

    public void OnClickedSound()
    {
        // Music and effects are toggled separately, so each flips from its own current state.
        CustomMusicController.instance.ToggleMuteMusic();
        CustomMusicController.instance.ToggleMuteSFX();
    }

    public void OnClickedQuit()
    {
        // Practice mode or a missing local player skips the network teardown.
        if (MainGameObserver.gameMode == GameMode.Practice || Singleton<SGPlayersManager>.Instance.PlayerMe == null)
        {
            SGSceneManager.LoadLevel("scene_garage");
        }
        else
        {
            // Leaves the last joined room, stops the host, clears the player list and resets
            // reconnect data before loading the garage.
            OverloadSFS.Instance.LeaveLastJoinedRoom();
            NetworkManager.singleton.StopHost();
            Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
            Singleton<SGPlayersManager>.Instance.syncDataReconnect = new PlayerReconnectData();
            SGSceneManager.LoadLevel("scene_garage");
        }
    }
    #endregion
}
