/*
 * One selectable skill page whose display name persists in PlayerPrefs under PageName followed by
 * its pageID. Turning its toggle on reports pageID through OnPageSelect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillPage : MonoBehaviour
{
    const string PAGE_NAME = "PageName";

    public Action<int> OnPageSelect;
    public int pageID;
    public Toggle ButtonSelectPage;
    public Text TextPageID;
    public string PageName
    {
        get
        {
            return LoadPageName();
        }
        set
        {
            SavePageName(value);
        }
    }

    // Use this for initialization
    void Start()
    {
        ButtonSelectPage.onValueChanged.RemoveListener(OnPageSelected);
        ButtonSelectPage.onValueChanged.AddListener(OnPageSelected);
    }

    void OnDestroy()
    {
        ButtonSelectPage.onValueChanged.RemoveListener(OnPageSelected);
    }

    public string LoadPageName()
    {
        // Reading the name writes the default Skill Page N when no key exists yet, so even the
        // PageName getter saves to PlayerPrefs.
        string defaultName = "Skill Page " + pageID;
        string name = PAGE_NAME + pageID;

        if (PlayerPrefs.HasKey(name))
        {
            defaultName = PlayerPrefs.GetString(name);
        }
        else
        {
            SavePageName(defaultName);
        }

        return defaultName;
    }

    public void SavePageName(string name)
    {
        string key = PAGE_NAME + pageID;
        PlayerPrefs.SetString(key, name);
        PlayerPrefs.Save();
    }

    void OnPageSelected(bool isOn)
    {
        // Only the switch-on event is reported; toggling off stays silent.
        if (isOn && OnPageSelect != null)
        {
            OnPageSelect(pageID);
        }
    }
}
