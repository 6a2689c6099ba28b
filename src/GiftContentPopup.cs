/*
 * Fills a mailbox popup for one item that is either a gift or a plain message. InitContent records
 * the item's id and types and sets the title. It then either builds a scroll list of reward rows
 * from a GiftReward or shows the message text in a separate group. ShowUI and OnClickedOK only
 * toggle the shared content object, so InitContent has to run first for the popup to show anything
 * current.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftContentPopup : UIDialog
{
    public static GiftContentPopup Instance;

    public GameObject UIContent;
    public Text lbTitle;
    public Text lbContent;   
    public Text lbContentMessage;
    [HideInInspector]
    public TypeBox typeBox;
    [HideInInspector]
    public TypeAccess typeAccess;

    [Header("Mail System")]
    public GameObject groupSystemMsgUI;

    [Header("Giftbox")]
    public GameObject groupGiftUI;
    public GameObject contentScrollView;
    public GameObject buttonClaim;
    public GameObject buttonOK;
    public GameObject buttonClose;
    public GiftItem giftItemPrefab;

    /// <summary>
    /// Holds the id from the most recent InitContent call.
    /// </summary>
    public int id { get; set; }

    void Awake()
    {
        // Instance is overwritten on each Awake, so the most recently awakened popup is the one
        // reached through it.
        Instance = GetComponent<GiftContentPopup>();
    }

    /// <summary>
    /// For a Gift, _giftReward must be non-null because its fields are read directly; the Message
    /// branch never reads it.
    /// </summary>
    public void InitContent(int _id, string _title, string _content, TypeAccess _typeAccess, TypeBox _typeBox,GiftReward _giftReward)
    {
        id = _id;
        lbTitle.text = _title;
        typeBox = _typeBox;
        this.typeAccess = _typeAccess;
        // Branching is on typeBox alone; values other than Gift and Message change nothing here
        // beyond id, title and the two type fields.
        if (typeBox == TypeBox.Gift)
        {
            lbContent.text = _content;
            groupGiftUI.SetActive(true);
            buttonClaim.SetActive(true);
            buttonOK.SetActive(false);
            groupSystemMsgUI.SetActive(false);
            // Previous rows are removed first, so reopening the popup for another gift does not
            // stack old reward rows under the new ones.
            SGGameObjectUtils.ClearAllChild(contentScrollView);

            #region Init Gift
            // Each reward field adds one row only when it is above zero. Rows come in the fixed
            // order coin, gem, scrap, craftSkin, common loot, rare loot, hour boosts, match
            // boosts, so a reward with every field zero leaves the list empty.
            if (_giftReward.coin > 0)
            {
                GiftItem coinItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                coinItem.lbContent.text = _giftReward.coin.ToString();
                coinItem.icon.sprite = SpriteRepository.GetUISprite("coin_icon");
                coinItem.gameObject.SetActive(true);
            }

            if(_giftReward.gem > 0)
            {
                GiftItem gemItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                gemItem.lbContent.text = _giftReward.gem.ToString();
                gemItem.icon.sprite = SpriteRepository.GetUISprite("diamond_icon");
                gemItem.gameObject.SetActive(true);
            }

            if(_giftReward.scrap > 0)
            {
                GiftItem scrapItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                scrapItem.lbContent.text = _giftReward.scrap.ToString();
                scrapItem.icon.sprite = SpriteRepository.GetUISprite("scrap_icon");
                scrapItem.gameObject.SetActive(true);
            }
            
            if(_giftReward.craftSkin > 0)
            {
                GiftItem sapphireItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                // craftSkin amounts are shown with the sapphire icon.
                sapphireItem.lbContent.text = _giftReward.craftSkin.ToString();
                sapphireItem.icon.sprite = SpriteRepository.GetUISprite("sapphire_icon");
                sapphireItem.gameObject.SetActive(true);
            }

            if(_giftReward.numLootCommon > 0)
            {
                GiftItem lootCommonItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                // Loot counts get an "x" prefix, so 3 common loot cubes read "x3".
                lootCommonItem.lbContent.text = "x" + _giftReward.numLootCommon;
                lootCommonItem.icon.sprite = SpriteRepository.GetUISprite("cube_blue");
                lootCommonItem.gameObject.SetActive(true);
            }

            if(_giftReward.numLootRare > 0)
            {
                GiftItem lootYellowItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                lootYellowItem.lbContent.text = "x" + _giftReward.numLootRare;
                lootYellowItem.icon.sprite = SpriteRepository.GetUISprite("cube_yellow");
                lootYellowItem.gameObject.SetActive(true);
            }

            if(_giftReward.hourBoostExp > 0)
            {
                GiftItem timeExpBooterItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                // Boost amounts carry a unit suffix: 2 hours of exp boost reads "2 hours" and 5
                // boosted matches reads "5 matches". Hour and match boosts of the same kind share
                // one icon.
                timeExpBooterItem.lbContent.text = _giftReward.hourBoostExp.ToString()+" hours";
                timeExpBooterItem.icon.sprite = SpriteRepository.GetUISprite("exp_booster_icon");
                timeExpBooterItem.gameObject.SetActive(true);
            }

            if(_giftReward.hourBoostCoin > 0)
            {
                GiftItem timeCoinBooterItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                timeCoinBooterItem.lbContent.text = _giftReward.hourBoostCoin.ToString()+" hours";
                timeCoinBooterItem.icon.sprite = SpriteRepository.GetUISprite("coin_booster_icon");
                timeCoinBooterItem.gameObject.SetActive(true);
            }

            if(_giftReward.numMatchBoostExp > 0)
            {
                GiftItem  numExpBooterItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                numExpBooterItem.lbContent.text = _giftReward.numMatchBoostExp.ToString()+" matches";
                numExpBooterItem.icon.sprite = SpriteRepository.GetUISprite("exp_booster_icon");
                numExpBooterItem.gameObject.SetActive(true);
            }

            if(_giftReward.numMatchBoostCoin > 0)
            {
                GiftItem numCoinBooterItem = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject).GetComponent<GiftItem>();
                numCoinBooterItem.lbContent.text = _giftReward.numMatchBoostCoin.ToString()+" matches";
                numCoinBooterItem.icon.sprite = SpriteRepository.GetUISprite("coin_booster_icon");
                numCoinBooterItem.gameObject.SetActive(true);
            }
            #endregion
        }
        else if(typeBox == TypeBox.Message)
        {
            // Message items put their text in lbContentMessage and blank lbContent, so text from
            // an earlier gift does not remain visible.
            groupGiftUI.SetActive(false);
            lbContentMessage.text = _content;
            lbContent.text = string.Empty;
            groupSystemMsgUI.SetActive(true);
        }
    }

    public void ShowUI()
    {
        // ShowUI and OnClickedOK show and hide UIContent only; they do not go through UIDialog's
        // open or close calls.
        UIContent.gameObject.SetActive(true);
    }

    public void OnClickedOK()
    {
        UIContent.gameObject.SetActive(false);
    }
}
