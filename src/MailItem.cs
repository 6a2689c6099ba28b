/*
 * One row in the mail dialog, holding either a message or a gift box. Opening a row shows its
 * content in MailContentPopup. If the row was unread, its unread marker is cleared and the
 * player's mail counter is decremented. Claiming a gift sends a RewardGiftboxRequest; on success
 * the gift row is removed from MailUI and the popup is shown as a reward receipt. The unread state
 * is simply the visibility of the IconUnread object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MailItem : MonoBehaviour
{
    public int id { get; set; }
    public string fullContentMsg { get; set; }

    public Text lbTitle;
    public Text lbMessage;
    public Text lbButtonName;
    public Image icon;
    public Image IconUnread;
    public GiftReward giftReward;

    [HideInInspector]
    public TypeAccess typeAccess;
    [HideInInspector]
    public TypeBox typeBox;

    /// <summary>
    /// Reads and writes the visibility of the unread marker. activeInHierarchy also reports false
    /// while the row itself is inactive.
    /// </summary>
    public bool IsUnread
    {
        get
        {
            return IconUnread.gameObject.activeInHierarchy;
        }

        set
        {
            IconUnread.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// For gifts, claims through the server and fills the popup only after a completed reply with
    /// no error. For messages, behaves like OnClickedOpen and moves a newly read row to the end of
    /// its list.
    /// </summary>
    public void OnClickedClaim()
    {
        UIManager.ShowDialog(UIDialogName.PopupMailContent);
        if (typeBox == TypeBox.Gift)
        {
            OverloadSFS.Instance.Request<RewardGiftboxResponse>(new RewardGiftboxRequest(id, (int)typeAccess), (res, state, unit) =>
            {
                // States other than Completed do nothing here, leaving only the dialog opened at
                // the start of the method.
                if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
                {
                    if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.NONE)
                    {
                        if (MailUI.Instance != null)
                        {
                            // The reply's typeAccess and giftBoxID select the MailUI dictionary
                            // that holds the row. The row's object is destroyed and its entry
                            // removed before CheckUnclaimRewardMail recounts the reward badge.
                            if (res.typeAccess == (int)(TypeAccess.Private))
                            {
                                if (MailUI.Instance.dictPrivateGiftObject.ContainsKey(res.giftBoxID))
                                {
                                    Destroy(MailUI.Instance.dictPrivateGiftObject[res.giftBoxID]);
                                    MailUI.Instance.dictPrivateGiftObject.Remove(res.giftBoxID);
                                }
                            }
                            else if (res.typeAccess == (int)(TypeAccess.Global))
                            {
                                if (MailUI.Instance.dictGlobalGiftObject.ContainsKey(res.giftBoxID))
                                {
                                    Destroy(MailUI.Instance.dictGlobalGiftObject[res.giftBoxID]);
                                    MailUI.Instance.dictGlobalGiftObject.Remove(res.giftBoxID);
                                }
                            }
                            MailUI.Instance.CheckUnclaimRewardMail();
                        }
                        MailContentPopup.Instance.InitContent(id, this.lbTitle.text, fullContentMsg, typeAccess, typeBox, giftReward);
                        MailContentPopup.Instance.buttonOK.SetActive(true);
                        MailContentPopup.Instance.buttonClaim.SetActive(false);
                        // The popup is reused as a receipt: OK shown, Claim hidden, title "You
                        // Got" and an empty body.
                        MailContentPopup.Instance.lbTitle.text = "You Got";
                        MailContentPopup.Instance.lbContent.text = string.Empty;
                        MailContentPopup.Instance.ShowUI();
                        UpdateMailNoti();
                    }
                    else
                        UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }
            }, null, 15);
        }
        else if (typeBox == TypeBox.Message)
        {
            MailContentPopup.Instance.InitContent(id, this.lbTitle.text, fullContentMsg, typeAccess, typeBox, giftReward);
            MailContentPopup.Instance.ShowUI();
            if (IsUnread)
            {
                IsUnread = false;
                UpdateMailNoti();
                // A newly read row is moved after its siblings, to the bottom of the list.
                this.transform.SetAsLastSibling();
            }
        }
    }

    public void OnClickedOpen()
    {
        UIManager.ShowDialog(UIDialogName.PopupMailContent);
        if (IsUnread)
        {
            IsUnread = false;
            this.transform.SetAsLastSibling();
            if (typeBox == TypeBox.Message)
            {
                UpdateMailNoti();
            }
        }
        MailContentPopup.Instance.InitContent(id, this.lbTitle.text, fullContentMsg, typeAccess, typeBox, giftReward);
        MailContentPopup.Instance.ShowUI();
    }

    /// <summary>
    /// Decrements the player's MailCount and updates the garage badge. Values under 100 show as the
    /// number and 100 or more show "99+", so 42 shows "42" and 150 shows "99+". The icon hides only
    /// when the count reaches exactly 0.
    /// </summary>
    private void UpdateMailNoti()
    {
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount -= 1;
        ManualSingletonMono<GarageSceneController>.Instance.lbMailCount.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount < 100 ? Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount + string.Empty : "99+";
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount == 0)
        {
            ManualSingletonMono<GarageSceneController>.Instance.mailNotiIcon.gameObject.SetActive(false);
        }
    }
}
