using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SmartFoxStandIn;
using UnityEngine;
using Xunit;

// Quick play between programs: the example's guest (this test's program, whose start sets up the test's game server) and
// the second guest (a program in a BattleWorld) press Quick Play in the garage; the server puts them in a room, counts
// down and launches the battle server program for it (the start in battle-server mode, a process of its own). The
// clients' frames then run at the pace of the clock, as the launched program's do.
[Collection("StandIn engine")]
public class QuickPlayTests
{
    const string Notice = "MainGameNotification/lbGameStartNotification";

    // The second player's program, run inside a BattleWorld.
    public static class Second
    {
        public static void Start(string replies, int sfsPort)
        {
            Play.Start(replies, "--assets", "--http", Play.Http(), "--sfs-port", sfsPort.ToString());
            Play.Input("wait 3", "LoginUIController.OnClickedLoginGuest", "wait 5", "GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedQuickPlay");
        }

        public static void Input(string line) => Play.Input(line);
        public static string Shown(string path) => Play.Shown(path);
        public static bool Checked() => MainGameObserver.Instance?.gotCheckMatchResponse == true;
        public static void Step() => StandIn.Step();
        public static void Stop() => StandIn.Reset();
    }

    // The first player searches alone, then the second one comes: the room's countdown (PrepareBattleUI) shows.
    static BattleWorld QuickPlay(params string[] options)
    {
        Play.Garage(null, null, options);
        Play.Input("GarageSceneController.OnClickedButtonPlay", "PlayModeUI.OnClickedQuickPlay", "wait 1");
        Assert.Equal("00:01", Play.Shown("QuickPlayUI/lbTimeCountUp"));
        var second = new BattleWorld(typeof(Second));
        second.Call(nameof(Second.Start), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies-guest2.json")), GameServer.Instance.Port);
        Play.Input("wait 0.2");
        Assert.Equal("City", Play.Shown("PrepareBattleUI/lbMapName"));
        return second;
    }

    // Both clients' frames at the pace of the clock until the condition holds (a minute at most).
    internal static void Live(BattleWorld second, Func<bool> until)
    {
        var clock = Stopwatch.StartNew();
        for (int frame = 1; !until(); frame++)
        {
            Assert.True(clock.Elapsed.TotalSeconds < 60, "timed out");
            StandIn.Step();
            second.Call(nameof(Second.Step));
            int ahead = (int)(frame * StandIn.FrameLength * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    [Fact]
    public void TwoPlayersWhoPressQuickPlayJoinTheBattleServerLaunchedForTheirRoom()
    {
        using (var second = QuickPlay("--countdown", "2"))
        {
            Assert.Matches("^00:0[0-2]$", Play.Shown("PrepareBattleUI/lbTimeCountdown"));
            // Both connected: the battle server counts the match's start down on each client.
            bool first = false, other = false;
            Live(second, () => (first |= Play.Shown(Notice)?.StartsWith("Battle Starts in") == true)
                             & (other |= second.Call<string>(nameof(Second.Shown), Notice)?.StartsWith("Battle Starts in") == true));
        }
    }

    [Fact]
    public void AtTheMatchsEndExpUIShowsTheRewardOfThePlayersReplyFileAndNoneWithoutOne()
    {
        using (var second = QuickPlay("--countdown", "0", "--time", "3"))
        {
            // The battle server's report is answered to each player: the example's guest with its reply file's reward, the
            // second guest (none in its file) with the error push; both leave the ranking for the garage.
            Live(second, () => MainGameObserver.Instance?.gotCheckMatchResponse == true & second.Call<bool>(nameof(Second.Checked)));
            Play.Input("wait 0.5", "RankingUI.OnClickedBackToGarage", "wait 8");
            second.Call(nameof(Second.Input), "RankingUI.OnClickedBackToGarage");
            second.Call(nameof(Second.Input), "wait 8");

            const string expUI = "UIRoot/rectView/ExpUI(Clone)/GetDouble/TabExp/lbCurrentValue";
            Assert.Equal("100", Play.Shown(expUI));
            Assert.Equal("270/600", Play.Shown("PlayerPropComp/lbExp"));
            Play.Input("ExpUI.OnClickedInstantBoostExp", "wait 1");
            Assert.Equal("200", Play.Shown(expUI));
            Assert.Equal("30", Play.Shown("PlayerPropComp/lbGem"));
            Assert.Null(second.Call<string>(nameof(Second.Shown), expUI));
            Assert.Equal("120/600", second.Call<string>(nameof(Second.Shown), "PlayerPropComp/lbExp"));
        }
    }
}
