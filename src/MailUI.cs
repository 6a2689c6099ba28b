/*
 * Builds the mail dialog once, when the component starts, from the local player's mail data.
 * Global and private messages go into the system tab; global and private gift boxes go into the
 * reward tab. Each created row is stored in one of four dictionaries keyed by mail id, so MailItem
 * can later find and destroy a claimed gift. Tab badges show the number of unread messages and the
 * number of gift rows left, and the two Check methods recompute them after changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class MailUI : UIDialog
{
    public static MailUI Instance;

    public GameObject emptyMailBoxObj;
    public Transform listMailIcons;
    public MailItem itemPrefab;

    [Header("System")]
    public GameObject contentSystem;
    public Text unreadNotiSystem;

    [Header("Reward")]
    public GameObject contentReward;
    public Text unreadNotiReward;

    /// <summary>
    /// Row objects by mail or gift id. MailItem removes a gift's entry when the gift is claimed,
    /// and the reward badge counts what remains in the two gift dictionaries.
    /// </summary>
    public Dictionary<int, GameObject> dictGlobalMailObject = new Dictionary<int, GameObject>();
    public Dictionary<int, GameObject> dictPrivateMailObject = new Dictionary<int, GameObject>();
    public Dictionary<int, GameObject> dictGlobalGiftObject = new Dictionary<int, GameObject>();
    public Dictionary<int, GameObject> dictPrivateGiftObject = new Dictionary<int, GameObject>();
    /// <summary>
    /// Preview length in characters; longer previews are cut and get "..." appended.
    /// </summary>
    public int maxLengthMsg = 50;
    private void Awake()
    {
        Instance = GetComponent<MailUI>();
    }

    void Start()
    {
        // Both tabs are emptied first, so any existing children are removed before rows are added.
        SGGameObjectUtils.ClearAllChild(contentReward);
        SGGameObjectUtils.ClearAllChild(contentSystem);
        // Without a local player nothing is built, and the badges keep their scene values.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            int mailCountToShow = Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalMailBox.Count +
                                    Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateMailBox.Count +
                                    Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalGiftBox.Count +
                                    Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateGiftBox.Count;
            // The empty-box placeholder shows only when all four mail sources are empty.
            emptyMailBoxObj.SetActive(mailCountToShow <= 0);
            int unreadCount = 0;
            foreach (KeyValuePair<int, MailBox> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalMailBox)
            {
                unreadCount += mb.Value.unread ? 1 : 0;
                MailItem mi = SGGameObjectUtils.LoadGameObject(contentSystem.transform, itemPrefab.gameObject).GetComponent<MailItem>();
                mi.id = mb.Key;
                mi.IsUnread = mb.Value.unread;
                mi.lbTitle.text = mb.Value.title;
                string fullMessage = mb.Value.message == null ? string.Empty : mb.Value.message;
                // A message of exactly maxLengthMsg characters is cut too. With 50, a 50-character
                // text shows as those 50 plus "...", and a 60-character text shows its first 50
                // plus "...". A null message previews as empty while fullContentMsg stays null.
                if (fullMessage.Length >= maxLengthMsg)
                {
                    fullMessage = fullMessage.Substring(0, maxLengthMsg) + "...";
                }
                mi.lbMessage.text = fullMessage;
                mi.fullContentMsg = mb.Value.message;
                mi.lbButtonName.text = "Open";
                // Icon sprites are found by child name under listMailIcons; global and private
                // messages share "SystemMailIcon".
                mi.icon.sprite = listMailIcons.FindChild("SystemMailIcon").GetComponent<Image>().sprite;
                mi.typeAccess = TypeAccess.Global;
                mi.typeBox = TypeBox.Message;
                mi.gameObject.SetActive(true);
                dictGlobalMailObject.Add(mi.id, mi.gameObject);
            }
            foreach (KeyValuePair<int, MailBox> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateMailBox)
            {
                unreadCount += mb.Value.unread ? 1 : 0;
                MailItem mi = SGGameObjectUtils.LoadGameObject(contentSystem.transform, itemPrefab.gameObject).GetComponent<MailItem>();
                mi.IsUnread = mb.Value.unread;
                mi.id = mb.Key;
                mi.lbTitle.text = mb.Value.title;
                string fullMessage = mb.Value.message == null ? string.Empty : mb.Value.message;
                if (fullMessage.Length >= maxLengthMsg)
                {
                    fullMessage = fullMessage.Substring(0, maxLengthMsg) + "...";
                }
                mi.lbMessage.text = fullMessage;
                mi.fullContentMsg = mb.Value.message;
                mi.lbButtonName.text = "Open";
                mi.icon.sprite = listMailIcons.FindChild("SystemMailIcon").GetComponent<Image>().sprite;
                mi.typeAccess = TypeAccess.Private;
                mi.typeBox = TypeBox.Message;
                mi.gameObject.SetActive(true);
                dictPrivateMailObject.Add(mi.id, mi.gameObject);
            }
            unreadNotiSystem.text = unreadCount + string.Empty;
            unreadNotiSystem.transform.parent.gameObject.SetActive(unreadCount > 0);

            foreach (KeyValuePair<int, GiftBoxContent> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalGiftBox)
            {
                MailItem mi = SGGameObjectUtils.LoadGameObject(contentReward.transform, itemPrefab.gameObject).GetComponent<MailItem>();
                mi.id = mb.Key;
                // Every gift row is shown as unread, so the reward badge is just the number of
                // gift rows.
                mi.IsUnread = true;
                mi.lbTitle.text = mb.Value.title;
                string fullMessage = mb.Value.message == null ? string.Empty : mb.Value.message;
                if (fullMessage.Length >= maxLengthMsg)
                {
                    fullMessage = fullMessage.Substring(0, maxLengthMsg) + "...";
                }
                mi.lbMessage.text = fullMessage;
                mi.fullContentMsg = mb.Value.message;
                mi.lbButtonName.text = "Claim";
                mi.icon.sprite = listMailIcons.FindChild("GiftboxIcon").GetComponent<Image>().sprite;
                mi.giftReward = mb.Value.giftReward;
                mi.typeAccess = TypeAccess.Global;
                mi.typeBox = TypeBox.Gift;
                mi.gameObject.SetActive(true);
                dictGlobalGiftObject.Add(mi.id, mi.gameObject);
            }
            foreach (KeyValuePair<int, GiftBoxContent> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateGiftBox)
            {
                MailItem mi = SGGameObjectUtils.LoadGameObject(contentReward.transform, itemPrefab.gameObject).GetComponent<MailItem>();
                mi.id = mb.Key;
                mi.IsUnread = true;
                mi.lbTitle.text = mb.Value.title;
                string fullMessage = mb.Value.message == null ? string.Empty : mb.Value.message;
                if (fullMessage.Length >= maxLengthMsg)
                {
                    fullMessage = fullMessage.Substring(0, maxLengthMsg) + "...";
                }
                mi.lbMessage.text = fullMessage;
                mi.fullContentMsg = mb.Value.message;
                mi.lbButtonName.text = "Claim";
                mi.icon.sprite = listMailIcons.FindChild("GiftboxIcon").GetComponent<Image>().sprite;
                mi.giftReward = mb.Value.giftReward;
                mi.typeAccess = TypeAccess.Private;
                mi.typeBox = TypeBox.Gift;
                mi.gameObject.SetActive(true);
                dictPrivateGiftObject.Add(mi.id, mi.gameObject);
            }
            // unreadCount is reused here and now holds the gift row count, not the unread message
            // count.
            unreadCount = dictGlobalGiftObject.Count + dictPrivateGiftObject.Count;
            unreadNotiReward.text = unreadCount + string.Empty;
            unreadNotiReward.transform.parent.gameObject.SetActive(unreadCount > 0);

        }
    }

    /// <summary>
    /// Recounts unread messages from the unread flags in the player's mail data, not from the rows'
    /// markers.
    /// </summary>
    public void CheckUnreadSystemMail()
    {
        int unreadCount = 0;
        foreach (KeyValuePair<int, MailBox> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalMailBox)
        {
            unreadCount += mb.Value.unread ? 1 : 0;
        }
        foreach (KeyValuePair<int, MailBox> mb in Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateMailBox)
        {
            unreadCount += mb.Value.unread ? 1 : 0;
        }
        unreadNotiSystem.text = unreadCount + string.Empty;
        unreadNotiSystem.transform.parent.gameObject.SetActive(unreadCount > 0);
    }

    /// <summary>
    /// Counts the remaining gift rows. MailItem calls this after removing a claimed gift's row.
    /// </summary>
    public void CheckUnclaimRewardMail()
    {
        int unreadCount = 0;
        unreadCount = dictGlobalGiftObject.Count + dictPrivateGiftObject.Count;
        Debug.Log("Update unread: " + unreadCount);
        unreadNotiReward.text = unreadCount + string.Empty;
        unreadNotiReward.transform.parent.gameObject.SetActive(unreadCount > 0);
    }
}
