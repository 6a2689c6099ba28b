/*
 * Each test starts the guest at the garage through Play, then feeds input lines that call menu
 * handlers by name or tap and toggle objects by path. It checks the result in shown texts, the
 * player's model, PlayerPrefs or local data. Dispose calls StandIn.Reset after every test. Sharing
 * the xUnit collection keeps these tests from running at the same time as the others that use the
 * engine.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The garage's jobs beside its economy, each run from the guest login (example/replies-guest.json) as the user clicks
// them: the result read from the shown texts or the player's model.
[Collection("StandIn engine")]
public class GarageMenuTests : IDisposable
{
    /// <summary>
    /// These are the path prefixes of the other player's profile clone and of the own profile
    /// clone; the tests append child object names to them.
    /// </summary>
    const string Other = "UIRoot/rectView/OtherPlayerProfile(Clone)/", Own = "UIRoot/rectView/PlayerProfile(Clone)/";
    const string News = "UIRoot/rectView/NewsUIDialog(Clone)/";
    /// <summary>
    /// This is read anew on each use, so it gives the model of the current login rather than one
    /// captured before Play.Garage runs.
    /// </summary>
    static PlayerMeModel Me => Singleton<SGPlayersManager>.Instance.PlayerMe;

    public void Dispose() { StandIn.Reset(); }

    [Fact]
    public void TheRankingShowsTheLoginsTopPlayersAndARowsProfile()
    {
        Play.Garage();
        // The second line calls RankingLobbyItem.OnClickedItem on the first listed row, and that
        // opens the row's player in the Other profile read below.
        Play.Input("tap Menus/ButtonRanking", "on RankingSystemComp/content/prefabItem(Clone) RankingLobbyItem.OnClickedItem");
        Assert.Equal("Ace_Driver", Play.Shown("RankingSystemComp/content/prefabItem(Clone)/lbNickname"));
        Assert.Equal("3.9", Play.Shown("RankingSystemComp/content/prefabItem(Clone)/lbKDA"));
        // The player's own rank is read from the separate rankingMe row, not from the list rows.
        Assert.Equal("2", Play.Shown("RankingSystemComp/rankingMe/lbRank"));

        Assert.Equal("Ace_Driver", Play.Shown(Other + "Text_Username"));
        Assert.Equal("310", Play.Shown(Other + "Text_Kill"));
        Assert.Equal("Ferrari", Play.Shown(Other + "MostPlay1/Text_Name"));
        Assert.Equal("80", Play.Shown(Other + "MostPlay1/Text_Value"));
    }

    [Fact]
    public void TheOwnProfileShowsThePlayersStatisticsAndMostPlayedCars()
    {
        Play.Garage();
        // The profile is opened by calling the handler rather than by a tap, and Text_Exp shows
        // current over needed experience, as in 120/600.
        Play.Input("UserInfoController.OnClickedPlayerProfileBtn");
        Assert.Equal("6", Play.Shown(Own + "Text_Match"));
        Assert.Equal("12", Play.Shown(Own + "Text_Kill"));
        Assert.Equal("120/600", Play.Shown(Own + "Text_Exp"));
        Assert.Equal("Bigfoot", Play.Shown(Own + "MostPlay1/Text_Name"));
        Assert.Equal("2", Play.Shown(Own + "MostPlay2/Text_Value"));
    }

    [Fact]
    public void TheNewsPopupOpensItsShopAndIsHiddenUntilTomorrow()
    {
        Play.Garage();
        Assert.Equal("Coin sale", Play.Shown(News + "lbTitle"));
        // The toggle is switched on before More Details so that the hide choice is in force when
        // the dialog closes; the wait lets the shop open and the dialog go before the checks.
        Play.Input("on " + News + "toggleShowNews Toggle.set_isOn true", "NewsUIDialog.OnClickedMoreDetails", "wait 2");
        Assert.True(StandIn.AtPath("Shop/Coin").activeSelf);
        Assert.False(StandIn.AtPath(News).activeSelf);
        // The stored text must hold the day after the run at 00:00:00 in day/month/year form, so a
        // run that crosses midnight between the input and this line would see another day.
        Assert.Contains(DateTime.Now.AddDays(1).ToString("dd/MM/yyyy 00:00:00"), SGLocalDataManager.LoadData<string>(LocalDataType.TimeShowNews));
    }

    [Fact]
    public void LikingUsGivesItsGems()
    {
        // The added LIKE_FACEBOOK reply carries 50 in its body, and that is the gem total checked
        // below.
        Play.Garage("""{ "LIKE_FACEBOOK": { "body": [50] } }""");
        Play.Input("GarageSceneController.OnButtonLikeUs", "wait 1");
        Assert.Equal("YOU GOT", Play.Shown("UIRoot/rectView/PopupMailContent(Clone)/lbTitle"));
        Assert.Equal("10", Play.Shown("UIRoot/rectView/PopupMailContent(Clone)/contentScrollView/giftItemPrefab(Clone)/lbContent"));
        Assert.Equal("50", Play.Shown("PlayerPropComp/lbGem"));
        Assert.True(Me.Property.IsLikedFB);
        // Liking hides the Like Us button.
        Assert.False(StandIn.AtPath("GarageUI/btnLikeUs").activeSelf);
    }

    [Fact]
    public void TheSettingsTurnMusicSoundAndCrosshairOffAndKeepIt()
    {
        Play.Garage();
        // The settings tab is opened by switching its toggle on, and then each of the three
        // buttons is clicked once.
        Play.Input("on MenuUIController/tabSetting Toggle.set_isOn true", "SettingUI.OnButtonMusicClicked", "SettingUI.OnButtonSoundClicked",
            "SettingUI.OnButtonShowCrosshairClicked");
        Assert.Equal(new[] { "OFF", "OFF", "OFF" }, new[] { "Music", "Sound", "Crosshair" }.Select(b => Play.Shown("SettingUI/TextButton" + b)));
        // A default of -1 tells a missing key from a stored one: music and sound store 1 for
        // muted, and the crosshair stores 0.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { "MuteMusic", "MuteSFX", "Crosshair" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        // Muting has to reach the music audio source itself, not only the prefs.
        Assert.True(CustomMusicController.instance.audioSourceMusic1.mute);
    }

    [Fact]
    public void ALobbyChatLineReachesTheLobbysChat()
    {
        Play.Garage();
        // The typed line fills the chat input, and the waits let the chat UI open and the sent
        // line come back from the lobby.
        Play.Input("GarageSceneController.OnClickedChatUI", "wait 1", "type UIRoot/rectView/ChatLobbyUI(Clone)/inputChatLobby \"hello there\"",
            "ChatLobbyUI.OnSubmitChatLobby", "wait 1");
        // Only this guest is in the lobby, so the count is 1.
        Assert.Equal("In Garage: 1", Play.Shown("UIRoot/rectView/ChatLobbyUI(Clone)/lbCountPlayers"));
        // The sender's nickname is wrapped in a green rich-text colour tag, and the same line also
        // appears as the garage's latest message.
        Assert.Equal("<color=#00FF00>Guest_1:</color> hello there", Play.Shown("UIRoot/rectView/ChatLobbyUI(Clone)/lbChatContent/lbChatContent(Clone)"));
        Assert.Equal("<color=#00FF00>Guest_1:</color> hello there", Play.Shown("GarageUI/lbLastestMsg"));
    }

    [Fact]
    public void EscapeWithNothingToCloseAsksAndQuits()
    {
        Play.Garage();
        // The stand-in input presses no key: a line calls the garage's handler of the Escape key's event (UIManager.OnEscapePressed).
        Play.Input("NewsUIDialog.OnClickedHide", "wait 1", "GarageSceneController.OnEscapePressed");
        Assert.Equal("Are you sure you want to exit the game?", Play.Shown("UIRoot/uiMessageBox/lbMessage"));
        // Nothing quits until the box's first button answers.
        Assert.False(StandIn.QuitRequested);
        Play.Input("UIMessageBox.OnClickedButton1");
        Assert.True(StandIn.QuitRequested);
    }
}
