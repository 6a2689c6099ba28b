/*
 * Redeems gift codes through the server and locks the input after repeated invalid codes. OnEnable
 * restores the ban time and lock flag from PlayerPrefs and shows or hides the lock overlay.
 * OnClickedClaimGiftCode sends the uppercased code, then either shows the reward in the mail popup
 * or counts the failure. On the fifth counted failure it shows the lock and saves the flag. One
 * second later it asks the server for a ban, and the remaining time is saved and shown in minutes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class GiftCodeUI : ManualSingletonMono<GiftCodeUI>
{
    public InputField giftCodeInputField;
    public GameObject lockGiftCode;
    public Text lbTimeLeft;

    /// <summary>
    /// Kept only in memory, so it starts at zero for each new instance; only invalid-code replies
    /// increase it.
    /// </summary>
    int limitTimesEnterGiftCode;
    /// <summary>
    /// Mirrors the LOCK_ENTER_GIFTCODE pref, where 1 means locked.
    /// </summary>
    int isLocked;
    private void OnEnable() {
        SGPlayersManager.Instance.PlayerMe.Property.TimeBannedUserEnterGiftCode = PlayerPrefs.GetInt("TIME_BANNED");
        // A stored 0, which is also what GetInt returns for a missing key, is replaced by 3600
        // seconds, shown as 60 minutes.
        if (SGPlayersManager.Instance.PlayerMe.Property.TimeBannedUserEnterGiftCode == 0) {
            SGPlayersManager.Instance.PlayerMe.Property.TimeBannedUserEnterGiftCode = 3600;
        }
        isLocked = PlayerPrefs.GetInt("LOCK_ENTER_GIFTCODE");
        UpdateEnterGiftCode(SGPlayersManager.Instance.PlayerMe.Property.TimeBannedUserEnterGiftCode);
    }

    //Function GiftCode
    public void OnClickedClaimGiftCode() {
        if (giftCodeInputField.text == string.Empty) UIManager.ShowMessage("Enter Gift Code !!!");
        else {
            // Codes are uppercased before sending.
            string giftcode = giftCodeInputField.text.ToUpper();
            OverloadSFS.Instance.Request<GiftCodeResponse>(new GiftCodeRequest(giftcode), (res, state, unit) => {
                // Replies in any other state are ignored, so the counter and lock stay unchanged.
                if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed) {
                    if (res.ErrorCode == 0) {
                        giftCodeInputField.text = string.Empty;
                        TypeAccess type = TypeAccess.Private;
                        // typeAccess 1 means Global; any other value falls back to Private.
                        if (res.typeAccess == 1) {
                            type = TypeAccess.Global;
                        }
                        else {
                            type = TypeAccess.Private;
                        }
                        GiftReward gift = new GiftReward(res.coinReward, res.gemReward, res.scrapReward, res.craftSkinReward, res.lootCommonReward, res.lootRareReward, res.boostExpMatchReward, res.boostCoinMatchReward,
                                                                  res.expExpiredReward, res.coinExpireReward);
                        // The dialog is opened before its singleton is configured, and only the OK
                        // button is left visible.
                        UIManager.ShowDialog(UIDialogName.PopupMailContent);
                        MailContentPopup.Instance.InitContent(0, res.title, res.message, type, TypeBox.Gift, gift);
                        MailContentPopup.Instance.buttonOK.SetActive(true);
                        MailContentPopup.Instance.buttonClose.gameObject.SetActive(false);
                        MailContentPopup.Instance.buttonClaim.SetActive(false);
                        MailContentPopup.Instance.lbTitle.text = res.title;
                        MailContentPopup.Instance.lbContent.text = res.message;
                        MailContentPopup.Instance.ShowUI();
                    }
                    else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.GIFTCODE_WAS_USED) {
                        UIManager.ShowMessage("Code Has Been Redeemed Before");
                    }
                    else {
                        UIManager.ShowMessage("Invalid GiftCode");
                        limitTimesEnterGiftCode++;
                    }
                    // Checked after each completed reply and reset to 0 right afterwards, so the
                    // next five failures can lock the input again.
                    if (limitTimesEnterGiftCode == 5) {
                        lockGiftCode.gameObject.SetActive(true);
                        StartCoroutine(SendBanRequestCoroutine());
                        limitTimesEnterGiftCode = 0;
                        PlayerPrefs.SetInt("LOCK_ENTER_GIFTCODE", 1);
                        isLocked = PlayerPrefs.GetInt("LOCK_ENTER_GIFTCODE");
                    }
                }
            });
        }
    }

    private IEnumerator SendBanRequestCoroutine() {
        // Waits one second; a coroutine only runs while this object stays active.
        yield return new WaitForSeconds(1);
        SendBanRequest(limitTimesEnterGiftCode);
    }

    public void SendBanRequest(int _limit) {
        OverloadSFS.Instance.Request<BanResponse>(new BanRequest(), (res, state, unit) => {
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed) {
                if (res.ErrorCode == 0) {
                    // Stored both on the player and in PlayerPrefs so OnEnable can restore it.
                    SGPlayersManager.Instance.PlayerMe.Property.TimeBannedUserEnterGiftCode = res.timeLeft;
                    PlayerPrefs.SetInt("TIME_BANNED", res.timeLeft);
                    UpdateEnterGiftCode(res.timeLeft);
                }                
            }
        });
    }

    public void UpdateEnterGiftCode(int _timeLeft) {
        // Minutes use integer division: 3600 seconds show as 60, and 90 seconds show as 1.
        if (isLocked == 1 && _timeLeft > 0) {
            lockGiftCode.SetActive(true);
            int _minute = _timeLeft / 60;
            lbTimeLeft.text = "Try again after " + _minute + " minutes";
        }
        else {
            // When the input is not locked or no time is left, the stored lock flag is cleared so
            // the next OnEnable reads it as unlocked.
            lockGiftCode.SetActive(false);
            PlayerPrefs.SetInt("LOCK_ENTER_GIFTCODE", 0);
        }
    }
}
