/*
 * Drives two players through custom rooms. This test's guest takes its input through Play, and a
 * second guest runs in a BattleWorld whose calls reach the static Other class. Second must run
 * before anything else, because Play.Garage starts the game server whose port the second program
 * needs. Each wait goes through QuickPlayTests.Live with the second world and a condition, until
 * both sides show the expected text.
 */
using System;
using System.IO;
using SmartFoxStandIn;
using Xunit;

// Custom rooms between two players: the example's guest (this test's program, whose start sets up the game server) and
// the second guest (a program in a BattleWorld), each in its garage, create, list, join and invite as a user would; a host
// alone in its room is refused the start.
[Collection("StandIn engine")]
public class CustomRoomTests
{
    /// <summary>
    /// Guest2 names the second guest's row in the invite list. Box is the message box label that
    /// shows each refusal.
    /// </summary>
    const string Guest2 = "00000000-0000-4000-8000-000000000002", Box = "UIRoot/uiMessageBox/lbMessage";

    // The second player's program, run inside a BattleWorld.
    public static class Other
    {
        /// <summary>
        /// Starts the second program with its own replies, the shared HTTP address and this test's
        /// game server port, logs in as a guest and then plays the given lines.
        /// </summary>
        public static void Start(string replies, int sfsPort, string[] lines)
        {
            Play.Start(replies, "--assets", "--http", Play.Http(), "--sfs-port", sfsPort.ToString());
            Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 5");
            Play.Input(lines);
        }

        public static void Input(string[] lines) => Play.Input(lines);
        public static string Shown(string path) => Play.Shown(path);
        /// <summary>
        /// The second guest's user id on the game server. The private-room test types it as the
        /// password, and that join is accepted.
        /// </summary>
        public static int Id() => OverloadSFS.Instance.SFS.MySelf.Id;
        /// <summary>
        /// BattleWorld.Run and Dispose call methods named Step and Stop by name, so Other must keep
        /// both.
        /// </summary>
        public static void Step() => UnityEngine.StandIn.Step();
        public static void Stop() => UnityEngine.StandIn.Reset();
    }

    // The example's guest in its garage (these start options), then the second guest's program with these lines.
    static BattleWorld Second(string[] options, params string[] lines)
    {
        // Must come first: it starts the game server, and its port is read below.
        Play.Garage(null, null, options);
        var second = new BattleWorld(typeof(Other));
        second.Call(nameof(Other.Start), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies-guest2.json")), GameServer.Instance.Port, lines);
        return second;
    }

    /// <summary>
    /// The mode number goes to CreateRoomUI.OnClickedSelectMode. The first test uses 2 for capture
    /// the point.
    /// </summary>
    static void Create(int mode) =>
        Play.Input("GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedBtnCustom", "CreateRoomUI.OnClickedSelectMode " + mode,
            "CreateRoomUI.OnClickedCreateRoom");

    [Fact]
    public void ARoomJoinedFromTheListStartsItsMatchOnTheLaunchedBattleServer()
    {
        // "--countdown 1" applies to this test's guest only. The second guest opens the custom
        // room list and waits.
        using (var second = Second(new[] { "--countdown", "1" }, "GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedBtnCustom"))
        {
            Create(2);
            // Room 2 with "1/6" means the host's room, with only its creator in it, has reached
            // the second guest's list.
            QuickPlayTests.Live(second, () => second.Call<string>(nameof(Other.Shown), "ListCustomRoomUI/roomContent/2/lbPlayers") == "1/6");
            second.Call(nameof(Other.Input), (object)new[] { "on ListCustomRoomUI/roomContent/2 CustomRoomItem.OnClickedItem" });
            // Capture the point: the second player takes the other team's first slot.
            QuickPlayTests.Live(second, () => Play.Shown("CustomLobbyHandler/teamB1/lbName") == "Guest_2");
            Play.Input("CustomLobbyHandler.OnClickStartGame");
            const string notice = "MainGameNotification/lbGameStartNotification";
            // Each flag latches with |=, so a notice seen on one side still counts after it
            // changes. The single & evaluates both sides on every check.
            bool first = false, other = false;
            QuickPlayTests.Live(second, () => (first |= Play.Shown(notice)?.StartsWith("Battle Starts in") == true)
                                            & (other |= second.Call<string>(nameof(Other.Shown), notice)?.StartsWith("Battle Starts in") == true));
        }
    }

    [Fact]
    public void ALoneHostsStartIsRefused()
    {
        Play.Garage();
        Create(1);
        // The waits let the room open and the refusal arrive before the label is read.
        Play.Input("wait 1", "CustomLobbyHandler.OnClickStartGame", "wait 1");
        Assert.Equal("Require at least 2 users to start game", Play.Shown(Box));
        // The refusal happens before any start command is sent to the server.
        Assert.DoesNotContain(GameServer.Instance.Received, r => r.Command == "startGameCustomRoom");
    }

    [Fact]
    public void JoiningAPrivateRoomWithoutItsPasswordOrOneThatIsGoneIsRefused()
    {
        using (var second = Second(new string[0], "GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedBtnCustom",
            "on CreateRoomUI/togglePrivate Toggle.set_isOn true", "CreateRoomUI.OnClickedCreateRoom"))
        {
            Play.Input("GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedBtnCustom");
            // Waits until the second guest's private room 2, hosted by user 2, is listed.
            QuickPlayTests.Live(second, () => Play.Shown("ListCustomRoomUI/roomContent/2/lbHostId") == "2");
            Play.Input("on ListCustomRoomUI/roomContent/2 CustomRoomItem.OnClickedItem", "type ListCustomRoomUI/inputEnterRoomPass \"0\"",
                "ListCustomRoomUI.OnClickedJoinRoomPass");
            QuickPlayTests.Live(second, () => Play.Shown(Box) == "Wrong Password");
            // The first button of each message box is pressed before the next step. Joining by
            // number alone is refused, because the room has a password.
            Play.Input("UIMessageBox.OnClickedButton1", "GarageSceneController.JoinRoom 2");   // the lobby's "[Room 2]"
            QuickPlayTests.Live(second, () => Play.Shown(Box) == "Room Requires Password");
            // Room 9 was never created.
            Play.Input("UIMessageBox.OnClickedButton1", "GarageSceneController.JoinRoom 9");
            QuickPlayTests.Live(second, () => Play.Shown(Box) == "Room doesn't exist!");
            // The second guest's id, typed as the password, lets this guest into room 2.
            Play.Input("UIMessageBox.OnClickedButton1", "type ListCustomRoomUI/inputEnterRoomPass \"" + second.Call<int>(nameof(Other.Id)) + "\"",
                "ListCustomRoomUI.OnClickedJoinRoomPass");
            QuickPlayTests.Live(second, () => Play.Shown("GarageUI/lbRoomID") == "Room 2");
        }
    }

    [Fact]
    public void AnInvitationAcceptedFromTheInvitationListJoinsTheInvitersRoom()
    {
        using (var second = Second(new string[0]))
        {
            Create(1);
            // The invitation goes to the row named by Guest2 in the invite tab.
            Play.Input("CustomLobbyHandler.OnClickedInviteTab", "on CustomLobbyHandler/contentInvitee/" + Guest2 + " InviteCustomRoomItem.OnSendInvite");
            // Waits until the second guest's invitation counter shows "1".
            QuickPlayTests.Live(second, () => second.Call<string>(nameof(Other.Shown), "GarageUI/lbPopupInvitation")?.Contains("1") == true);
            second.Call(nameof(Other.Input), (object)new[] { "GarageSceneController.OnClickedInviteList",
                "on UIRoot/rectView/InviteUI(Clone)/inviteContent/inviteItemPrefab(Clone) InviteItem.OnClickedOK" });
            QuickPlayTests.Live(second, () => second.Call<string>(nameof(Other.Shown), "GarageUI/lbRoomID") == "Room 2"
                                            && Play.Shown("CustomLobbyHandler/teamB1/lbName") == "Guest_2");
        }
    }
}
