/*
 * Lets the player pick a game server from a list passed in as the dialog parameter. Shown builds
 * one ServerComp row per ServerInfoData and marks the row whose id matches the saved
 * ServerIDSelected; when none matches, it falls back to the first row. Clicking a row reports its
 * id to OnChooseItemServer. OnClickedOk applies the row in Selecting status: it copies host, port
 * and zone into OverloadSFS, saves them locally, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Dialog parameter: the servers to show, the login-screen label that displays the chosen server
/// name, and a callback run on confirm in the garage scene.
/// </summary>
public class ServerInfoParam
{
    public List<ServerInfoData> listServerResponse;
    public Text lbServerName;
    public Action OnClickOk;
}
public class ListServerDialog : UIDialog
{
    public ServerComp serverPrefab;
    public GameObject content;

    private ServerInfoParam serverInfoPar;
    private List<ServerComp> listServerComp = new List<ServerComp>();

    public override void Shown()
    {
        base.Shown();
        // Parameter must be a ServerInfoParam. When it is null, the content is cleared and no rows
        // are built.
        serverInfoPar = (ServerInfoParam)Parameter;
        SGGameObjectUtils.ClearAllChild(content);
        listServerComp.Clear();

        if (serverInfoPar != null)
        {
            if (serverInfoPar.listServerResponse.Count > 0)
            {
                bool itemSelected = false;
                for (int i = 0; i < serverInfoPar.listServerResponse.Count; i++)
                {
                    var obj = SGGameObjectUtils.LoadGameObject(content.transform, serverPrefab.gameObject);
                    ServerComp serverComp = obj.GetComponent<ServerComp>();
                    ServerInfoData serverInfo = serverInfoPar.listServerResponse[i];

                    serverComp.lbServerName.text = serverInfo.name;
                    serverComp.id = serverInfo.id;
                    serverComp.host = serverInfo.host;
                    serverComp.port = serverInfo.port;
                    serverComp.zone = serverInfo.zone;
                    // Yellow marks a server outside the player's continent, green one inside it.
                    serverComp.imgPingStatus.color = !serverInfo.isMatchContinent ? Color.yellow : Color.green;

                    serverComp.OnChooseServer += OnChooseItemServer;

                    // The saved id is read again for each row, and any row whose id equals it
                    // starts as Selected.
                    int idLocal = SGLocalDataManager.LoadData<int>(LocalDataType.ServerIDSelected);
                    if(serverInfo.id == idLocal)
                    {
                        serverComp.ActiveStatus(ServerComp.ItemStatus.Selected);
                        itemSelected = true;
                    }

                    serverComp.gameObject.SetActive(true);
                    listServerComp.Add(serverComp);
                }

                // With no saved match, the first row is selected and its button disabled. Its
                // host, port, zone and id are applied and saved at once, so a first launch has a
                // server without pressing OK.
                if (!itemSelected) {
                    listServerComp[0].ActiveStatus(ServerComp.ItemStatus.Selected);
                    listServerComp[0].GetComponent<Button>().interactable = false;
                    OverloadSFS.Instance.host = listServerComp[0].host;
                    OverloadSFS.Instance.port = listServerComp[0].port;
                    OverloadSFS.Instance.zone = listServerComp[0].zone;
                    SGLocalDataManager.SaveData<int>(LocalDataType.ServerIDSelected, listServerComp[0].id);
                    SGLocalDataManager.SaveData<string>(LocalDataType.ServerHostSelected, listServerComp[0].host);
                    SGLocalDataManager.SaveData<int>(LocalDataType.ServerPortSelected, listServerComp[0].port);
                    SGLocalDataManager.SaveData<string>(LocalDataType.ServerZoneSelected, listServerComp[0].zone);
                }
            }
            else
            {
                // An empty server list gives one fallback row named "Asia" with id 0, pointing at
                // the host and port OverloadSFS already uses; its zone is not set.
                var obj = SGGameObjectUtils.LoadGameObject(content.transform, serverPrefab.gameObject);
                ServerComp serverComp = obj.GetComponent<ServerComp>();
                serverComp.lbServerName.text = "Asia";
                serverComp.id = 0;
                serverComp.host = OverloadSFS.Instance.host;
                serverComp.port = OverloadSFS.Instance.port;
                serverComp.imgPingStatus.color = Color.green;
                serverComp.OnChooseServer += OnChooseItemServer;
                serverComp.ActiveStatus(ServerComp.ItemStatus.Selected);
                serverComp.gameObject.SetActive(true);
                listServerComp.Add(serverComp);
            }
        }
    }

    private void OnDisable()
    {
        // Drops the confirm callback when the dialog is disabled, so a later OK without a fresh
        // parameter cannot call it.
        if (serverInfoPar != null && serverInfoPar.OnClickOk != null)
        {
            serverInfoPar.OnClickOk = null;
        }
    }

    /// <summary>
    /// Every row in Selecting status becomes Selected and is applied. Every other row, including
    /// the previously Selected one, is set to None. If several rows were Selecting, the last one in
    /// list order ends up in OverloadSFS and local data.
    /// </summary>
    public void OnClickedOk()
    {
        for(int i = 0; i < listServerComp.Count; i++)
        {
            if (listServerComp[i].itemStatus == ServerComp.ItemStatus.Selecting)
            {
                listServerComp[i].ActiveStatus(ServerComp.ItemStatus.Selected);
                OverloadSFS.Instance.host = listServerComp[i].host;
                OverloadSFS.Instance.port = listServerComp[i].port;
                OverloadSFS.Instance.zone = listServerComp[i].zone;

                SGLocalDataManager.SaveData<int>(LocalDataType.ServerIDSelected, listServerComp[i].id);
                SGLocalDataManager.SaveData<string>(LocalDataType.ServerHostSelected, listServerComp[i].host);
                SGLocalDataManager.SaveData<int>(LocalDataType.ServerPortSelected, listServerComp[i].port);
                SGLocalDataManager.SaveData<string>(LocalDataType.ServerZoneSelected, listServerComp[i].zone);
                Debug.LogFormat("Host Selected = {0}:{1}", OverloadSFS.Instance.host, OverloadSFS.Instance.port);
                if (serverInfoPar != null)
                {
                    // In "scene_login" the caller's label takes the chosen name. In "scene_garage"
                    // the OnClickOk callback runs instead, and only if it is set.
                    Scene sceneActive = SceneManager.GetActiveScene();
                    if (sceneActive.name == "scene_login")
                    {
                        serverInfoPar.lbServerName.text = listServerComp[i].lbServerName.text;
                    }
                    else if (SceneManager.GetActiveScene().name == "scene_garage" && serverInfoPar.OnClickOk != null)
                    {
                        serverInfoPar.OnClickOk();
                    }
                }
            }
            else
            {
                listServerComp[i].ActiveStatus(ServerComp.ItemStatus.None);
            }
        }
        CloseDialog();

    }

    public void OnClickedHide()
    {
        CloseDialog();
    }

    /// <summary>
    /// Resets every row to None except the row with the given id and any row already Selected. This
    /// method does not change the clicked row's own status.
    /// </summary>
    private void OnChooseItemServer(int id)
    {
        for(int i = 0; i < listServerComp.Count; i++)
        {
            if(listServerComp[i].id !=id && listServerComp[i].itemStatus != ServerComp.ItemStatus.Selected)
            {
                listServerComp[i].ActiveStatus(ServerComp.ItemStatus.None);
            }
        }
    }
}
