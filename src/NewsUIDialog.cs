/*
 * Shows a news popup whose title, images and "more details" action come from a config record
 * chosen by the dialog parameter. Shown fills the dialog from that record and caches its action
 * name and parameter, which OnClickedMoreDetails later dispatches on. Both click handlers close
 * the dialog and, if the toggle is on, store a per-popup "don't show" time in local JSON data.
 * OnClickedHide also finds the popup after this one in the available list and asks the garage
 * scene to show it, chaining popups one after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding.Serialization.JsonFx;
using RALNEREX.SFS2X.Network;

public class NewsUIDialog : UIDialog
{
    public Text lbTitle;
    public Toggle toggleShowNews;
    public GameObject content;
    public GameObject imgPrefab;

    /// <summary>
    /// Set in Shown and used by the click handlers to save the suppression time and to find this
    /// popup's place in the available list.
    /// </summary>
    private int configId;
    private List<Texture2D> listTexture;

    /// <summary>
    /// Cached from the config in Shown; stays at its previous value if the config lookup fails, so
    /// the click handlers then act on whatever was last loaded.
    /// </summary>
    private string actionName;
    private string actionParam;

    public override void Shown()
    {
        base.Shown();
        // Clears image children left from an earlier showing so reopening the dialog does not
        // stack old images under the new ones.
        SGGameObjectUtils.ClearAllChild(content);

        // Resets the "don't show" toggle on every showing, so suppression is saved only if the
        // player ticks it this time.
        toggleShowNews.isOn = false;
        NewsPopupParameters parameter = (NewsPopupParameters)Parameter;
        configId = parameter.configId;

        listTexture = parameter.listTexture;

        ConfigNewsPopupRecord config = SGConfigManager.configNewsPopup.GetConfigByID(configId);
        if (config != null)
        {
            actionName = config.actionName;
            actionParam = config.actionParam;
            lbTitle.text = config.title;

            // One image item per non-null texture, kept in list order; null entries are skipped,
            // so three textures with the middle one null give two images.
            for (int i = 0; i < listTexture.Count; i++)
            {
                if (listTexture[i] != null)
                {
                    GameObject item = SGGameObjectUtils.LoadGameObject(content.transform, imgPrefab);
                    RawImage img = item.GetComponent<RawImage>();
                    img.texture = listTexture[i];

                    item.SetActive(true);
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("Can't find ConfigNewsPopup ID = {0}", configId);
        }
    }

    public void OnClickedMoreDetails()
    {
        // An action name that matches no case does nothing here, but the dialog still closes
        // below.
        switch (actionName)
        {
            case "OpenSkin":
                {
                    // The parameter holds a car id and a skin id separated by ';', e.g. "12;3"
                    // gives carID 12 and skinId 3.
                    string[] value = this.actionParam.Split(';');

                    int carID = -1;
                    Int32.TryParse(value[0], out carID);

                    int skinId = -1;
                    Int32.TryParse(value[1], out skinId);

                    if (carID != -1 && skinId != -1)
                    {
                        // Selects the car in the garage list first, then opens the skin UI, so
                        // that the skin list reflects that car before a skin is clicked.
                        int carIndex = ManualSingletonMono<GarageSceneController>.Instance.carListComp.GetCarIndexByID(carID);
                        ManualSingletonMono<GarageSceneController>.Instance.carListComp.GetListCar[carIndex].OnItemClick();
                        ManualSingletonMono<GarageSceneController>.Instance.characterListComp.ToggleSkinUI();
                        List<ConfigSkinRecord> skins = SGConfigManager.configSkin.GetSkinsByGroup(carID);
                        // The skin is found by its position within the car's skin group, and that
                        // index is used on the on-screen skin list; a skin id not in the group is
                        // ignored.
                        int skinIndex = skins.FindIndex(r => r.id == skinId);
                        if (skinIndex != -1)
                        {
                            ManualSingletonMono<GarageSceneController>.Instance.characterListComp.skinList.GetListSkin[skinIndex].OnItemClick();
                        }
                    }
                    break;
                }
            case "OpenUrl":
                {
                    Application.OpenURL(this.actionParam);
                    break;
                }
            case "OpenCoinShop":
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleCoin");
                    break;
                }
            case "OpenGemShop":
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                    break;
                }
            case "OpenBoosterExp":
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleBoostExp");
                    break;
                }
            case "OpenBoosterCoin":
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleBoostCoin");
                    break;
                }
            case "OpenKubikShop":
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleKubik");
                    break;
                }
            case "OpenSpecialPackage":
                {
                    UserInfoController.Instance.OnClickedActionButton("TogglePackage");
                    break;
                }
        }

        // The toggle is read after closing; its state decides whether the suppression time is
        // saved.
        CloseDialog();

        if (toggleShowNews.isOn)
        {
            SaveDontShowNewsPopup();
        }
    }

    public void OnClickedHide()
    {
        if (toggleShowNews.isOn)
        {
            SaveDontShowNewsPopup();
        }

        // show next popup
        int nextID = -1;
        for (int i = 0; i < SGConfigManager.configNewsPopup.listAvaiable.Count; i++)
        {
            if (SGConfigManager.configNewsPopup.listAvaiable[i].id == this.configId)
            {
                if (i < SGConfigManager.configNewsPopup.listAvaiable.Count - 1)
                {
                    nextID = SGConfigManager.configNewsPopup.listAvaiable[i + 1].id;
                }
                break;
            }
        }

        if (nextID != -1)
        {
            ManualSingletonMono<GarageSceneController>.Instance.ShowNewsPopup(nextID);
        }

        CloseDialog();
    }

    /// <summary>
    /// Records tomorrow's date with a zero time against this popup's id in the TimeShowNews local
    /// data, replacing any earlier time for the same id.
    /// </summary>
    private void SaveDontShowNewsPopup()
    {
        string time;
        // Custom format: the "00:00:00" part is copied as literal zeros, so the stored value is
        // the start of the next day rather than the current time plus one day.
        time = DateTime.Now.AddDays(1).ToString("dd/MM/yyyy 00:00:00");

        NewsPopupData data = new NewsPopupData();

        string jsonData = SGLocalDataManager.LoadData<string>(LocalDataType.TimeShowNews);
        // With no saved data a fresh object gets the first entry; otherwise the two parallel lists
        // are updated at matching indices so listID[i] stays paired with listTimeShow[i].
        if (jsonData != string.Empty)
        {
            data = JsonReader.Deserialize<NewsPopupData>(jsonData);
            if (data != null)
            {
                if (data.listID.Contains(configId))
                {
                    int index = data.listID.FindIndex(r => r == configId);
                    data.listTimeShow[index] = time;
                }
                else
                {
                    data.listID.Add(configId);
                    data.listTimeShow.Add(time);
                }
            }
        }
        else
        {
            data.listID.Add(configId);
            data.listTimeShow.Add(time);
        }

        SGLocalDataManager.SaveDataJson(LocalDataType.TimeShowNews, data);
    }
}
