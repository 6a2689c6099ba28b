/*
 * Shows a loading screen while the scene named in the static sceneLoad loads in the background.
 * Awake sets artwork and title from that name, hides the shared loading overlay, the location
 * control and every shown dialog, then shows a random tip. Start loads the scene asynchronously
 * and activates it once loading reaches 0.9, so callers must set sceneLoad before this scene
 * opens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;

public class LoadingSceneController : MonoBehaviour
{

    public Image imgLoading;
    public Text lbTip;

    public TextMeshProUGUI lbSceneName;
    public Sprite imgLoadingGarage, imgLoadingArena, imgLoadingCity, imgLoadingDesert;


    /// <summary>
    /// Other code must set this to a scene name before this scene starts; if it is left as "none",
    /// Start logs an error and loads nothing.
    /// </summary>
    public static string sceneLoad = "none";

    private void Awake()
    {
        // thay doi anh
        ChangeLoadingImage(LoadingSceneController.sceneLoad);

        UIManager.HideLoading();

        if (UIManager.messageBox != null)
        {
            UIManager.messageBox.guiControlLocation.SetActive(false);
        }

        // tat het cac dialog hien dang bat de tranh trung lap
        if (UIManager.Instance != null)
        {
            foreach (KeyValuePair<UIDialogName, UIDialog> state in UIManager.Instance.uiDialogManager.DialogState)
            {
                if (state.Value.state == DialogState.Shown)
                {
                    UIManager.HideDialog(state.Key);
                }
            }
        }


        ConfigTipRecord tip = SGConfigManager.configTip.GetRandomTip();
        // If no tip comes back, lbTip keeps its current text.
        if (tip != null)
        {
            lbTip.text = tip.tip;
        }
    }

    IEnumerator Start()
    {
        if (LoadingSceneController.sceneLoad == "none")
        {
            Debug.LogError("Error Load Scene");
            yield break;
        }

        AsyncOperation _async = SceneManager.LoadSceneAsync(LoadingSceneController.sceneLoad);
        // While activation is held back, Unity's reported progress stops at 0.9, so the loop waits
        // for that value rather than for isDone.
        _async.allowSceneActivation = false;

        while (_async.progress < 0.9f)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);
        _async.allowSceneActivation = true;
    }

    private void ChangeLoadingImage(string sceneLoad)
    {
        switch (sceneLoad)
        {
            case "scene_garage":
                imgLoading.sprite = imgLoadingGarage;
                lbSceneName.text = "GARAGE";
                break;
            case "scene_colosseum_practice":
            case "scene_colosseum_online":
                imgLoading.sprite = imgLoadingArena;
                lbSceneName.text = "ZEN GARDEN";
                break;
            case "scene_city_practice":
            case "scene_city_online":
                imgLoading.sprite = imgLoadingCity;
                lbSceneName.text = "CITY";
                break;
            case "scene_desert_practice":
            case "scene_desert_online":
                imgLoading.sprite = imgLoadingDesert;
                lbSceneName.text = "DESERT";
                break;
            // Unknown scene names leave the image and title unchanged.
            default:
                break;
        }
    }
}
