/*
 * Shows one mail in a dialog: InitContent stores the mail id, box type and access type, then
 * either builds a list of reward cells for gift and membership-reward mail or shows a text message
 * with an OK button for system mail. The button handlers depend on the state InitContent stored,
 * so InitContent has to run first. Deleting a system mail sends a read request; on success it
 * lowers the shared mail counter if the matching MailUI entry was unread. Claiming a gift sends a
 * reward request; on success it destroys that gift's entry in MailUI, turns the dialog into a "You
 * Got" view with OK, and lowers the counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using Sfs2X.Util;

public class MailContentPopup : UIDialog
{
    public static MailContentPopup Instance;

    /// <summary>
    /// Mail or gift box id from InitContent, sent back in the read and claim requests.
    /// </summary>
    public int id { get; set; }

    public GameObject UIContent;
    public Text lbTitle;
    public Text lbContent;
    public TMPro.TextMeshProUGUI lbContentMessage;
    [Header("Mail System")]
    public GameObject groupSystemMsgUI; 
    [Header("Giftbox")]
    public GameObject groupGiftUI;
    
    public GameObject contentScrollView;
    public GameObject buttonClaim;
    public GameObject buttonOK;
    public GameObject buttonClose;
    public GiftItem giftItemPrefab;
    [HideInInspector]
    public TypeBox typeBox;
    [HideInInspector]
    public TypeAccess typeAccess;

    private void Awake()
    {
        // Points the static Instance at this component on load, so the last popup to wake is the
        // one other code reaches.
        Instance = GetComponent<MailContentPopup>();
    }

    public void InitContent(int _id, string _title, string _content, TypeAccess _typeAccess, TypeBox _typeBox, GiftReward _giftReward)
    {
        id = _id;
        lbTitle.text = _title;
        typeBox = _typeBox;
        typeAccess = _typeAccess;
        // Gift and MembershipReward share this reward-list layout; any other type except System
        // leaves the widgets as they were.
        if (typeBox == TypeBox.Gift || typeBox == TypeBox.MembershipReward)
        {
            lbContent.text = _content;
            groupGiftUI.SetActive(true);
            buttonClaim.SetActive(true);
            buttonOK.SetActive(false);
            groupSystemMsgUI.SetActive(false);
            // Removing old cells first stops rewards from an earlier mail from piling up in the
            // list.
            SGGameObjectUtils.ClearAllChild(contentScrollView);
            // Every reward field above zero adds one cell, always in this order: coin, gem, scrap,
            // craftSkin, common loot, rare loot, hour boosts, match boosts. For example coin 500,
            // gem 0 and numLootRare 2 give two cells, "500" and "x2".
            if (_giftReward.coin > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.coin.ToString();
                item.icon.sprite = SpriteRepository.GetUISprite("coin_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.gem > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.gem.ToString();
                item.icon.sprite = SpriteRepository.GetUISprite("diamond_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.scrap > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.scrap.ToString();
                item.icon.sprite = SpriteRepository.GetUISprite("scrap_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.craftSkin > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.craftSkin.ToString();
                item.icon.sprite = SpriteRepository.GetUISprite("sapphire_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.numLootCommon > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                // Loot counts get an "x" prefix, unlike the currency amounts above them.
                item.lbContent.text = "x" + _giftReward.numLootCommon;
                item.icon.sprite = SpriteRepository.GetUISprite("cube_blue");
                _cell.SetActive(true);
            }
            if (_giftReward.numLootRare > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = "x" + _giftReward.numLootRare;
                item.icon.sprite = SpriteRepository.GetUISprite("cube_yellow");
                _cell.SetActive(true);
            }
            if (_giftReward.hourBoostExp > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                // Time boosts append a unit, so hourBoostExp 3 shows "3 hours".
                item.lbContent.text = _giftReward.hourBoostExp.ToString() + " hours";
                item.icon.sprite = SpriteRepository.GetUISprite("exp_booster_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.hourBoostCoin > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.hourBoostCoin.ToString() + " hours";
                item.icon.sprite = SpriteRepository.GetUISprite("coin_booster_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.numMatchBoostExp > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.numMatchBoostExp.ToString() + " matches";
                item.icon.sprite = SpriteRepository.GetUISprite("exp_booster_icon");
                _cell.SetActive(true);
            }
            if (_giftReward.numMatchBoostCoin > 0)
            {
                GameObject _cell = SGGameObjectUtils.LoadGameObject(contentScrollView.transform, giftItemPrefab.gameObject);
                GiftItem item = _cell.GetComponent<GiftItem>();
                item.lbContent.text = _giftReward.numMatchBoostCoin.ToString() + " matches";
                item.icon.sprite = SpriteRepository.GetUISprite("coin_booster_icon");
                _cell.SetActive(true);
            }
        }
        else if (typeBox == TypeBox.System)
        {
            // The claim button is hidden and OK is shown, whatever state the last gift mail left
            // them in.
            groupGiftUI.SetActive(false);
            buttonClaim.SetActive(false);
            buttonOK.SetActive(true);
            lbContentMessage.text = _content;
            // Clears gift text that may remain from an earlier mail, because system mail shows its
            // text in lbContentMessage.
            lbContent.text = string.Empty;
            groupSystemMsgUI.SetActive(true);
        }
    }

    public void ShowUI()
    {
        UIContent.gameObject.SetActive(true);
    }

    public void OnClickedOK()
    {
        UIContent.gameObject.SetActive(false);
        // OK hides the dialog right away; the delete call then sends a request only for System
        // mail, so after a claim OK just closes.
        OnClickedDeleteMail();
    }

    public void OnClickedDeleteMail()
    {
        if (typeBox == TypeBox.System)
        {
            // Sends the stored id and access type. The callback reads res.mailID and
            // res.typeAccess from the response rather than these fields.
            OverloadSFS.Instance.Request<ReadMailResponse>(new ReadMailRequest(id, (int)typeAccess), (res, state, unit) =>
            {
                // Nothing happens unless the request completes with ErrorCode NONE; otherwise the
                // dialog stays open and no message is shown.
                if (state == SGSFRequestUnit.State.Completed)
                {
                    if (res.ErrorCode == SGSFErrorCode.NONE)
                    {
                        if (MailUI.Instance != null)
                        {
                            // Stays false when MailUI has no entry for the id, and then the
                            // counter is left unchanged; any typeAccess other than GLOBAL is
                            // looked up in the private dictionary.
                            bool is_unread = false;
                            if (res.typeAccess == (int)TypeAccess.GLOBAL)
                            {
                                if (MailUI.Instance.dictGlobalMailObject.ContainsKey(res.mailID))
                                {
                                    MailItem mailItem = MailUI.Instance.dictGlobalMailObject[res.mailID].GetComponent<MailItem>();
                                    is_unread = mailItem.IsUnread;
                                }
                            }
                            else
                            {
                                if (MailUI.Instance.dictPrivateMailObject.ContainsKey(res.mailID))
                                {
                                    MailItem mailItem = MailUI.Instance.dictPrivateMailObject[res.mailID].GetComponent<MailItem>();
                                    is_unread = mailItem.IsUnread;
                                }
                            }
                            if (is_unread)
                            {
                                UpdateMailNoti();
                            }
                            MailUI.Instance.CheckUnreadSystemMail();
                        }
                        // The dialog is hidden only on success, including when MailUI.Instance is
                        // null.
                        UIContent.gameObject.SetActive(false);
                    }
                }
            });
        }
    }

    public void OnClickedClaim()
    {
        // Only Gift mail sends a claim; for any other type, MembershipReward included, the click
        // does nothing.
        if (typeBox == TypeBox.Gift)
        {
            Debug.Log("Request Claim Reward");

            OverloadSFS.Instance.Request<RewardGiftboxResponse>(new RewardGiftboxRequest(id, (int)typeAccess), (res, state, unit) =>
            {
                if (state == SGSFRequestUnit.State.Completed)
                {
                    if (res.ErrorCode == SGSFErrorCode.NONE)
                    {
                        // The entry is destroyed first and then removed from its dictionary, so
                        // the dictionary never keeps a destroyed object. A typeAccess that is
                        // neither Private nor GLOBAL removes nothing, but the view below still
                        // changes.
                        if (res.typeAccess == (int)TypeAccess.Private)
                        {
                            if (MailUI.Instance.dictPrivateGiftObject.ContainsKey(res.giftBoxID))
                            {
                                Destroy(MailUI.Instance.dictPrivateGiftObject[res.giftBoxID]);
                                MailUI.Instance.dictPrivateGiftObject.Remove(res.giftBoxID);
                            }
                        }
                        else if (res.typeAccess == (int)TypeAccess.GLOBAL)
                        {
                            if (MailUI.Instance.dictGlobalGiftObject.ContainsKey(res.giftBoxID))
                            {
                                Destroy(MailUI.Instance.dictGlobalGiftObject[res.giftBoxID]);
                                MailUI.Instance.dictGlobalGiftObject.Remove(res.giftBoxID);
                            }
                        }
                        // The dialog stays open with the reward cells under "You Got" and only OK
                        // left to press.
                        buttonOK.SetActive(true);
                        buttonClaim.SetActive(false);
                        lbTitle.text = "You Got";
                        lbContent.text = string.Empty;
                        Debug.Log("Claim Reward");
                        // A claim always lowers the counter by one, unlike the read path, which
                        // first checks that the mail was unread.
                        UpdateMailNoti();
                        MailUI.Instance.CheckUnclaimRewardMail();
                    }
                    else
                    {
                        // Only a completed request with an error shows this message; a request
                        // that never completes stays silent.
                        UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Lowers the player's MailCount by one and updates the garage label. For example 100 becomes
    /// 99 and shows "99", while 150 becomes 149 and shows "99+".
    /// </summary>
    private void UpdateMailNoti()
    {
      
       Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount -= 1;
       ManualSingletonMono<GarageSceneController>.Instance.lbMailCount.text = (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount <= 99) ? Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount + string.Empty : "99+";
       // The icon is hidden only when the count reaches exactly zero.
       if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount == 0)
       {
           ManualSingletonMono<GarageSceneController>.Instance.mailNotiIcon.gameObject.SetActive(false);
       }
      
    }
}
