/*
 * Draws a test menu with Unity's immediate-mode GUI that starts a networked session as a client
 * and then manages it. Before connecting, the player picks a nickname, a spawn prefab, a team and
 * a skill. The Start Game button copies the prefab index into the OverloadUnet manager on the same
 * object, together with the host and port from OverloadSFS. Once a client or server is active, the
 * same method shows status labels and buttons stacked down the screen for readying, stopping,
 * kicking clients and spawning bots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// This HUD is used to start the game in order to tests the main functionalities of the game
/// (Matchmaking, assets loading, etc...)
/// </summary>

public class CustomNetworkHUD : NetworkBehaviour
{

    /// <summary>
    /// Network manager read from this GameObject in Awake; every branch of OnGUI dereferences it,
    /// so the component must be present.
    /// </summary>
    private OverloadUnet manager;
    private BotUnetManager AIManager;

    /// <summary>
    /// Pixel offsets added to the 10,10 origin of the status and button column drawn once
    /// networking is active.
    /// </summary>
    [SerializeField]
    private int offsetX;
    [SerializeField]
    private int offsetY;

    [SerializeField]
    private GameMode gameMode;
    private GUIStyle lbStyle;

    /// <summary>
    /// Static, so the typed name is shared by all instances of this HUD and can be read from other
    /// classes.
    /// </summary>
    public static string nickName = string.Empty;
    /// <summary>
    /// Index into manager.spawnPrefabs, wrapped by the Next and Prev buttons and copied to
    /// playerPrefabIndex on start.
    /// </summary>
    private short idxPlayerPrefab;

    private byte team;
    public Boolean showGUI = true;

    void Awake()
    {

        manager = GetComponent<OverloadUnet>();

        lbStyle = new GUIStyle();
        lbStyle.fontSize = 22;
        lbStyle.normal.textColor = Color.green;
        lbStyle.alignment = TextAnchor.MiddleCenter;

        // The game mode and ready count are pushed to MainGameObserver here in Awake, so they are
        // set even if Start destroys this component right afterwards.
        if (showGUI)
        {
            MainGameObserver.gameMode = gameMode;
            MainGameObserver.Instance.numReady = 2;
        }
    }

    void Start()
    {
        // On the server-only scene, or with the GUI turned off, the component removes itself;
        // Destroy(this) removes only this behaviour, not its GameObject.
        if (SceneManager.GetActiveScene().name == "scene_server_only" || !showGUI)
        {
            Destroy(this);
            return;
        }
    }

    void OnGUI()
    {
        if (!showGUI)
        {
            return;
        }

        // Running y position: each row drawn below adds _height (60) so the next one sits
        // underneath, e.g. with offsetY 0 on a host the server label is at y 10, the client label
        // at 70 and the Ready button at 130.
        int _posX = 10 + offsetX;
        int _posY = 10 + offsetY;
        int _height = 60;

        // The setup menu appears only while neither a client nor a server is running and no
        // matchmaker is in use.
        if (!NetworkClient.active && !NetworkServer.active && manager.matchMaker == null)
        {

            if (GUI.Button(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 50, 400, 100), "Start Game"))
            {
                // The client is started only once a nickname has been entered; otherwise the click
                // does nothing.
                if (nickName != string.Empty)
                {
                    manager.playerPrefabIndex = idxPlayerPrefab;
                    manager.networkPort = OverloadSFS.uServerPort;
                    manager.networkAddress = OverloadSFS.uServerHost;

                    Debug.Log(manager.networkAddress + ":" + manager.networkPort);
                    manager.StartClient();
                }
            }

            // The field is limited to 25 characters and is redrawn on each GUI pass from the
            // static value, which is how the text persists between frames.
            nickName = GUI.TextField(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 150, 400, 50), nickName, 25);

            // Next Vehicle
            if (GUI.Button(new Rect(Screen.width / 2 - 110, 20, 50, 50), "Next"))
            {
                // Decrements with wraparound: with three prefabs, index 0 goes to 2.
                idxPlayerPrefab--;
                if (idxPlayerPrefab < 0)
                {
                    idxPlayerPrefab = (short)(manager.spawnPrefabs.Count - 1);
                }
            }

            // Prev Vehicle
            if (GUI.Button(new Rect(Screen.width / 2 + 60, 20, 50, 50), "Prev"))
            {
                idxPlayerPrefab++;
                // Increments with wraparound: with three prefabs, index 2 goes back to 0.
                if (idxPlayerPrefab >= manager.spawnPrefabs.Count)
                {
                    idxPlayerPrefab = 0;
                }
            }

            // Label for vehicle
            if (manager.spawnPrefabs.Count > 0)
            {
                // Guarded by the count check above, so an empty prefab list draws no label instead
                // of indexing out of range.
                GUI.Label(new Rect(Screen.width / 2 - 35, 30, 70, 30), manager.spawnPrefabs[idxPlayerPrefab].name, lbStyle);
            }

            // Change Team
            if (GUI.Button(new Rect(Screen.width / 2 - 160, 80, 100, 50), "Change Team"))
            {
                // Team is a byte toggled between 0 and 1; the label shows Team A for 0 and Team B
                // for any other value.
                if (team == 0)
                {
                    team = 1;
                }
                else
                {
                    team = 0;
                }
            }
            GUI.Label(new Rect(Screen.width / 2 - 35, 80, 70, 30), team == 0 ? "Team A" : "Team B", lbStyle);

            // Change Skill
            if (GUI.Button(new Rect(Screen.width / 2 - 160, 130, 100, 50), "Change Skill"))
            {
                SkillListComp.idSkillChosen++;
                // Cycles through ids 0 to 3, wrapping back to 0 after the last one.
                if (SkillListComp.idSkillChosen >= 4) {
                    SkillListComp.idSkillChosen = 0;
                }
            }

            
            // Maps the chosen skill id to a SupportSkills name for display; an id outside 0 to 3
            // leaves the label empty.
            String trueNameSkill = String.Empty;
            switch (SkillListComp.idSkillChosen)
            {
                case 0:
                    SupportSkills Support = SupportSkills.Shield; trueNameSkill = Support.ToString();
                    break;
                case 1:
                    SupportSkills Support1 = SupportSkills.Nitro; trueNameSkill = Support1.ToString();
                    break;
                case 2:
                    SupportSkills Support2 = SupportSkills.Repair; trueNameSkill = Support2.ToString();
                    break;
                case 3:
                    SupportSkills Support3 = SupportSkills.JammingDevice; trueNameSkill = Support3.ToString();
                    break;
            }
            
            GUI.Label(new Rect(Screen.width / 2 - 35, 130, 70, 30), trueNameSkill, lbStyle);
        }
        else
        {
            // Once networking is active, the setup menu is replaced by status labels for whichever
            // of server and client is running; a host shows both.
            if (NetworkServer.active)
            {
                GUI.Label(new Rect(_posX, _posY, 300, 50), "Server: port=" + manager.networkPort);
                _posY += _height;
            }
            if (NetworkClient.active)
            {
                GUI.Label(new Rect(_posX, _posY, 300, 50), "Client: address=" + manager.networkAddress + " port=" + manager.networkPort);
                _posY += _height;
            }
        }

        // Readies the connected client by button or R key, and adds local player 0 only when none
        // exists yet, so repeated presses don't request a second player.
        if (NetworkClient.active && !ClientScene.ready)
        {
            if (GUI.Button(new Rect(_posX, _posY, 200, 50), "Client Ready") || Input.GetKeyDown(KeyCode.R))
            {
                ClientScene.Ready(manager.client.connection);

                if (ClientScene.localPlayers.Count == 0)
                    ClientScene.AddPlayer(0);
            }
            _posY += _height;

        }

        if (NetworkServer.active || NetworkClient.active)
        {
            if (GUI.Button(new Rect(_posX, _posY, 200, 50), "Stop (X)") || Input.GetKeyDown(KeyCode.X))
                manager.StopHost();
            _posY += _height;

        }

        if (NetworkServer.active)
        {
            if (GUI.Button(new Rect(_posX, _posY, 200, 50), "Kick all clients (X)") || Input.GetKeyDown(KeyCode.X))
            {
                // Disconnects every player registered in SGPlayersManager, reaching each client
                // connection through the NetworkIdentity on that player's network object.
                foreach (KeyValuePair<uint, PlayerModel> _playerManager in Singleton<SGPlayersManager>.Instance.unetPlayers)
                {
                    _playerManager.Value.pNet.GetComponent<NetworkIdentity>().connectionToClient.Disconnect();
                }
            }
            _posY += _height;

            if (GUI.Button(new Rect(_posX, _posY, 200, 50), "Spawn Bot") || Input.GetKeyDown(KeyCode.B))
            {
                // A bot is spawned only when an AIManager reference is set; otherwise the button
                // and the B key do nothing.
                if (AIManager != null)
                {
                    AIManager.ServerSpawnBot();
                }
            }
        }
    }
}
