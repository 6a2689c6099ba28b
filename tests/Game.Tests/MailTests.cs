/*
 * Builds a guest reply file whose login data has one private gift box with only the two by-match
 * boosters set. It then logs in, opens the mailbox and the gift, and reads the popup's reward
 * cells by index.
 */
using Xunit;

// The mailbox's gifts: the login data's gift boxes (PlayerMeModel) listed in MailUI, a gift's rewards shown in
// MailContentPopup, one cell per reward with its amount and icon.
[Collection("StandIn engine")]
public class MailTests
{
    [Fact]
    public void AGiftShowsEachBoosterByMatchesWithItsOwnAmountAndIcon()
    {
        // The fragment ends with the daily_quest key it replaces, so putting it in before that key
        // keeps the reply JSON valid.
        const string gift = "\"tb_giftbox_private\": [ { \"ID\": 1, \"TITLE\": \"Boosters\", \"MESSAGE\": \"\", \"COIN_REWARD\": 0, "
            + "\"GEM_REWARD\": 0, \"SCRAP_REWARD\": 0, \"CRAFT_SKIN\": 0, \"LOOT_COMMON\": 0, \"LOOT_RARE\": 0, \"BOOST_EXP_BY_HOUR\": 0, "
            + "\"BOOST_COIN_BY_HOUR\": 0, \"BOOST_EXP_BY_MATCH\": 2, \"BOOST_COIN_BY_MATCH\": 3 } ], \"daily_quest\"";
        Play.Start(Play.GuestReplies.Replace("\"daily_quest\"", gift), "--assets", "--http", Play.Http());
        Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 6", "GarageSceneController.OnButtonMailBoxClicked",
            "on UIRoot/rectView/MailboxUI(Clone)/contentReward/itemPrefab(Clone) MailItem.OnClickedOpen");

        const string cell = "UIRoot/rectView/PopupMailContent(Clone)/contentScrollView/giftItemPrefab(Clone)";
        System.Func<string, string> icon = path => UnityEngine.StandIn.AtPath(path).GetComponent<GiftItem>().icon.sprite.name;
        Assert.Equal("2 matches", Play.Shown(cell + "[1]/lbContent"));
        Assert.Equal("exp_booster_icon", icon(cell + "[1]"));
        Assert.Equal("3 matches", Play.Shown(cell + "[2]/lbContent"));
        Assert.Equal("coin_booster_icon", icon(cell + "[2]"));
        // There is no third cell, because the rewards set to 0 get none.
        Assert.Null(UnityEngine.StandIn.AtPath(cell + "[3]"));
    }
}
