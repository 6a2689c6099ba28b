/*
 * Fills a dialog with another player's profile: avatar, level and experience bar, squad, match
 * statistics and up to three most-played characters. Callers push data through separate Set and
 * Show methods. Only the avatar is fetched here: SetPlayerInfo stores the Facebook id and calls
 * GetAvatarFromFB, which initializes the Facebook SDK if needed. InitCallBack then uses a cached
 * texture or requests the picture URL through the Graph API, and ProfilePhotoCallback starts a
 * coroutine that downloads it. The asynchronous steps compare against the shared FB_ID to drop
 * results for a profile no longer shown, and the static DictAvatar caches textures by id.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using Facebook.MiniJSON;
using Facebook.Unity.Mobile;

public class OtherPlayeProfileUI : UIDialog
{
    /// <summary>
    /// Set in Awake to this component, so other code can reach the dialog.
    /// </summary>
    public static OtherPlayeProfileUI Instance;
    string FB_ID = string.Empty;
    /// <summary>
    /// Keyed by Facebook id. Awake replaces it with an empty dictionary, so cached textures last
    /// only until an instance awakens again.
    /// </summary>
    public static Dictionary<string, Texture> DictAvatar;

    [Header("Profile")]
    public Texture DefaultAvatar;
    public RawImage RImg_Avatar;
    public Text Text_Username;
    public Text Text_Level;
    public Text Text_Exp;
    public Image Img_ExpFill;

    [Header("Squad")]
    public Image Img_SquadIcon;
    public Text Text_SquadName;
    public Text Text_NoneSquad;

    [Header("Performance")]
    public Text Text_Match;
    public Text Text_Win;
    public Text Text_Killstreak;
    public Text Text_Kill;
    public Text Text_Death;
    public Text Text_Assist;

    [Header("Rank")]
    public RankItemUI CurrentRank;
    public RankItemUI PreviousRank;
    public RankItemUI BestRank;

    [Header("Most Played Character")]
    public List<MostPlayUI> ListMostPlay;
    public Image defaultImg;
    private void Awake()
    {
        Instance = GetComponent<OtherPlayeProfileUI>();
        DictAvatar = new Dictionary<string, Texture>();
    }

    public void SetPlayerInfo(string fbID, string username, int level, int exp)
    {
        FB_ID = fbID;
        GetAvatarFromFB();
        Text_Username.text = username;
        Text_Level.text = "" + level;
        // The experience needed comes from the next level's record, with the level clamped to the
        // record range. With 20 records, level 5 reads level 6, while level 20 reads level 20
        // again.
        int expRange = (SGConfigManager.configLevel.GetLevelInfo(Mathf.Clamp(level + 1, 1, SGConfigManager.configLevel.Records.Count)).expRequired);
        // A zero or negative requirement becomes 1, so the fill division below never divides by
        // zero.
        expRange = expRange >= 1 ? expRange : 1;
        Text_Exp.text = exp + "/" + expRange;
        Img_ExpFill.fillAmount = ((float)exp / expRange);
    }
    public void SetSquadInfo(Sprite icon, string squadname)
    {
        // Only an empty string counts as no squad; a null name takes the squad branch.
        Text_NoneSquad.gameObject.SetActive(squadname == string.Empty);
        Text_SquadName.gameObject.SetActive(squadname != string.Empty);
        if (squadname != string.Empty)
        {
            Img_SquadIcon.sprite = icon;
            Text_SquadName.text = squadname;
        }
    }

    public void SetPerformance(string match, string win_count, string killstreak, string kill, string death, string assist)
    {
        Text_Match.text = match;
        Text_Win.text = win_count;
        Text_Killstreak.text = killstreak;
        Text_Kill.text = kill;
        Text_Death.text = death;
        Text_Assist.text = assist;
    }
    public void GetAvatarFromFB()
    {
        // The default avatar is shown at once, so the previous player's picture does not linger
        // while the request runs.
        RImg_Avatar.texture = DefaultAvatar;
        if (!FB.IsInitialized)
            FB.Init(InitCallBack);
        else InitCallBack();
    }
    public void InitCallBack()
    {
        if (DictAvatar.ContainsKey(FB_ID))
            RImg_Avatar.texture = DictAvatar[FB_ID];
        else
        {
            // Captures the id, so a response for an earlier profile is dropped if FB_ID has
            // changed in the meantime.
            string requestedId = FB_ID;
            // With redirect=false the Graph API returns JSON holding the picture URL rather than
            // the image itself.
            FB.API(("/" + FB_ID + "/picture?redirect=false&type=large"), HttpMethod.GET, result =>
            {
                if (requestedId == FB_ID)
                    ProfilePhotoCallback(result);
            });
        }
    }

    public void ProfilePhotoCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            // Reads data.url from the JSON result. A failed or cancelled request is only logged
            // and the default avatar stays.
            IDictionary dict = result.ResultDictionary["data"] as IDictionary;

            string url = dict["url"] as string;

            StartCoroutine(GetTextureFromLink(url));
        }
        else
        {
            Debug.Log(result.Error);
        }
    }

    IEnumerator GetTextureFromLink(string url)
    {
        // The texture is applied only if the same profile is still shown, but it is cached under
        // the captured id either way.
        string id = FB_ID;
        WWW w = new WWW(url);
        yield return w;
        if (id == FB_ID)
            RImg_Avatar.texture = w.texture;
        DictAvatar[id] = w.texture;

    }
    void SetDefaultMostCharacterPlayed()
    {
        // Each slot takes the character at the same index in the config list, so the config must
        // hold at least as many characters as there are slots.
        var listChar = SGConfigManager.configCharacter.GetAllChars();
        for (int i = 0; i < ListMostPlay.Count; i++)
        {
            ListMostPlay[i].Img_CharacterIcon.sprite = SpriteRepository.GetCharacterSprite(listChar[i].characterIcon + "_mini");
            ListMostPlay[i].Text_Name.text = string.Empty;
            ListMostPlay[i].Text_Value.text = "0";
        }
    }

    List<int> tempListCarId;
    /// <summary>
    /// Keeps the first three keys in the dictionary's enumeration order; the return ends the loop
    /// as soon as a fourth is reached. Keys are character ids and values are the counts shown.
    /// </summary>
    void SetMostCharacterPlayed(Dictionary<int, int> listMCP)
    { 
        tempListCarId = new List<int>();
        tempListCarId.Clear();
        int count = 0;
        foreach (var item in listMCP)
        {
            if (count < 3)
                tempListCarId.Add(item.Key);
            else
                return;

            count++;
        }
    }

    public void ShowMostCharacterPlayed(Dictionary<int, int> listMCP)
    {
        // Defaults go in first, so a null or empty dictionary, or an id with no config entry,
        // still leaves each slot with an icon and a zero.
        SetDefaultMostCharacterPlayed();

            if (listMCP != null)
                if (listMCP.Count > 0)
                {
                    SetMostCharacterPlayed(listMCP);
                    var listChar = SGConfigManager.configCharacter.GetAllChars();
                    // Slot i takes the i-th kept id, matched against the config list by character
                    // id.
                    for (int i = 0; i < tempListCarId.Count; i++)
                    {
                        for (int j = 0; j < listChar.Count; j++)
                        {
                            if (tempListCarId[i] == listChar[j].id)
                            {
                                ListMostPlay[i].Img_CharacterIcon.sprite = SpriteRepository.GetCharacterSprite(listChar[j].characterIcon + "_mini"); ;
                                ListMostPlay[i].Text_Name.text = listChar[j].characterName;
                                ListMostPlay[i].Text_Value.text = listMCP[tempListCarId[i]].ToString();
                            }
                        }
                    }
                }
    }
}
