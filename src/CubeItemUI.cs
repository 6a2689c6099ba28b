/*
 * Drives one reward card. A caller resets it with InitState, fills its text and icon with SetInfo,
 * and picks colors and effects with SetRarityColor. It may then mark the card as a duplicate with
 * SetConverted. Rarity indexes every color and effect array. Rarity 3 or above sets isEpic and
 * hides the card under a cover, and OnEpicCardOpened later reveals it and raises the static
 * EpicCardOpened event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class CubeItemUI : MonoBehaviour
{
    /// <summary>
    /// Static, so one subscriber hears the reveal of every card.
    /// </summary>
    public static Action EpicCardOpened;

    [Header("Rarity Colors")]
    public Color[] NameColor;
    public Color[] BGColor;

    [Header("Text Objects")]
    public Text TextItemName;
    public Text TextAmountValue;
    public Text TextConvert;
    public TextMeshProUGUI TextMeshConvert;

    [Header("Image Objects")]
    public Image ImgItem;
    public Image ImgBorder;
    public Image ImgNameBG;
    public Image ImgAmountBG;
    public Image ImgCover;

    [Header("Others")]
    public Animator anim;
    public GameObject ImgDuplicateBG;
    public GameObject EpicLoopPS;
    public GameObject OpenEpicCardPS;
    public GameObject[] ItemRarityPS;
    public GameObject[] CoinRarityIcons;
    public GameObject[] ShardRarityIcons;

    public bool isEpic = false;
 
    public void InitState ()
    {
        anim.enabled = true;
        anim.ResetTrigger("OpenTrigger");
        anim.SetTrigger("Reset");
        ImgCover.gameObject.SetActive(false);
        EpicLoopPS.SetActive(false);
        OpenEpicCardPS.SetActive(false);
        TextConvert.text = string.Empty;
        TextMeshConvert.text = string.Empty;
        ImgDuplicateBG.SetActive(false);
        ResetRarity();
    }

    /// <summary>
    /// The loops start at 1, so index 0 of each array is left as it is. Every higher entry goes
    /// off, so a reused card shows only what the next SetRarityColor turns on.
    /// </summary>
    public void ResetRarity ()
    {
        for (int i = 1; i < ItemRarityPS.Length; i++) {
            ItemRarityPS [i].SetActive (false);
        }

        for (int i = 1; i < CoinRarityIcons.Length; i++) {
            CoinRarityIcons [i].SetActive (false);
        }

        for (int i = 1; i < ShardRarityIcons.Length; i++) {
            ShardRarityIcons [i].SetActive (false);
        }
    }

    public void SetInfo(string name, string amount, Sprite iconSprite)
    {
        TextItemName.text = name;
        TextAmountValue.text = amount;
        ImgItem.sprite = iconSprite;
    }

    public void SetRarityColor(int rarity, int item_type = 0)
    {
        TextItemName.color = NameColor[rarity];
        TextAmountValue.color = NameColor[rarity];
        ImgBorder.color = BGColor[rarity];
        ImgNameBG.color = BGColor[rarity];
        ImgAmountBG.color = BGColor[rarity];
        // item_type 1 lights the coin icon for this rarity and 2 lights the shard icon. 0 lights
        // the coin icon at index 1 whatever the rarity.
        if (item_type == 1) {
            CoinRarityIcons[rarity].SetActive(true);
        }
        else if (item_type == 2) {
            ShardRarityIcons[rarity].SetActive(true);
        }
        else if (item_type == 0) {
            CoinRarityIcons[1].SetActive(true);
        }

        // Example: rarity 2 lights ItemRarityPS[2]. Rarity 3 instead shows the cover and loop
        // effect and hides the duplicate text until the reveal.
        if (rarity < 3)
        {
            ItemRarityPS[rarity].SetActive(true);
        }
        else
        {
            isEpic = true;
            EpicLoopPS.SetActive(true);
            ImgCover.gameObject.SetActive(true);
            TextMeshConvert.gameObject.SetActive(false);
            ImgDuplicateBG.SetActive(false);
            OpenEpicCardPS.SetActive(false);
        }
    }

    public void SetConverted(int amount)
    {
        TextMeshConvert.text = "Duplicate!\n<color=#00A0FFFF>+" + amount + "</color> <size=65><sprite=0></size>";
        TextConvert.text = "Duplicate.\n<color=#008AFFFF>+" + amount + "</color> Scraps.";
        ImgDuplicateBG.SetActive(true);
    }

    public void OnEpicCardOpened()
    {
        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_opencard_rare", 0, CustomMusicController.VOLUME_SFX);
        // isEpic is cleared before the event fires, so a listener scanning the cards already sees
        // this one as revealed.
        isEpic = false;
        anim.enabled = false;
        ImgCover.gameObject.SetActive(false);
        TextMeshConvert.gameObject.SetActive(true);
        OpenEpicCardPS.SetActive(true);

        if (EpicCardOpened != null)
        {
            EpicCardOpened.Invoke();
        }
    }
}
