using System;
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using Xunit;

// The battle jobs over UNet, each world a program of its own (see BattleWorld): the headless battle server and two
// players' clients, player A (unetId 11, team 0) and player B (unetId 12, team 1), both driving car 0 (a Tanker), and for
// a team match a third, C (unetId 13, team 0). The test hosts the game server they all reach; the battle server takes a
// free port.
[Collection("StandIn engine")]
public class BattleTests
{
    const int A = 11, B = 12, C = 13;
    const string Box = "UIRoot/uiMessageBox/lbMessage";

    sealed class Match : IDisposable
    {
        public readonly GameServer Game = GameServer.Reset();
        public readonly BattleWorld Server = new BattleWorld(), ClientA = new BattleWorld(), ClientB = new BattleWorld();
        public readonly BattleWorld ClientC;

        public Match(int mode = 0, int gameTime = 300, string group = "quicksolo", int skill = 0, bool third = false)
        {
            int port = Play.FreePort();
            // The game room of that group; the server's start gives it map 0, the mode and time, and its host and port.
            Game.CreateRoom(BattleSide.Room, group, true, 20, 0, BattleSide.Pass);
            Server.Call(nameof(BattleSide.StartServer), port, Game.Port, mode, gameTime);
            // The server reads its game-server events once a (one-second) fixed step: login, join, then StartServer.
            BattleWorld.Run(4, Server);
            ClientA.Call(nameof(BattleSide.JoinBattle), Game.Port, "uid-a", A, 0, 0, skill);
            ClientB.Call(nameof(BattleSide.JoinBattle), Game.Port, "uid-b", B, 1, 0, skill);
            // A third player takes the room's next seat, on team A.
            if (third) (ClientC = new BattleWorld()).Call(nameof(BattleSide.JoinBattle), Game.Port, "uid-c", C, 0, 0, skill);
            // Spawned, and past the spawn shield (3 s) during which a car takes no damage.
            Run(4);
        }

        public BattleWorld[] All => new[] { Server, ClientA, ClientB, ClientC }.Where(w => w != null).ToArray();
        public void Run(float seconds) => BattleWorld.Run(seconds, All);
        public object Hp(BattleWorld world, int unetId) => world.Call(nameof(BattleSide.Player), unetId, "currentHP");
        public object Player(BattleWorld world, int unetId, string member) => world.Call(nameof(BattleSide.Player), unetId, member);
        public void Input(BattleWorld world, params string[] lines)
        {
            foreach (var line in lines) world.Call(nameof(BattleSide.Input), line);
        }

        /// <summary>A hit that player's own client takes (its car is named after the player), as the README's lines stand
        /// in for a projectile's: who dealt it, then the damage, which the client sends to the server.</summary>
        public void Hit(int unetId, int damage, int by) => Input(unetId == A ? ClientA : ClientB,
            "on " + (unetId == A ? "uid-a" : "uid-b") + " PlayerControllerNetwork.set_LastHitNetId " + by,
            "on " + (unetId == A ? "uid-a" : "uid-b") + " PlayerControllerNetwork.set_TotalDamage " + damage);

        /// <summary>What the battle server sent to the game server: "$SG" messages as "TYPE body...", other requests by command.</summary>
        public string[] Reports() => Game.Received.Select(r => r.Command != GameServer.COMMAND_SG ? r.Command
            : Enum.GetName(typeof(SGSFMessageToServerType), r.RequestType) + " " + Dump(r.Body)).ToArray();

        static string Dump(object value)
        {
            if (value is ISFSArray a) return "[" + string.Join(",", Enumerable.Range(0, a.Size()).Select(i => Dump(a.GetElementAt(i)))) + "]";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            ClientC?.Dispose();
            ClientB.Dispose();
            ClientA.Dispose();
            Server.Dispose();
        }
    }

    [Fact]
    public void ACarTurnedByMainUIsHandlersTurnsOnTheServerAndTheOtherClient()
    {
        using (var m = new Match())
        {
            // Once "Battle Starts" MainUI takes the controls: A steers right for a second (standing, the car turns in place)
            // and its client sends its heading (CmdSendSyncResult).
            m.Run(2);
            m.Input(m.ClientA, "MainUI.OnMoveHorizontal 1");
            m.Run(1);
            m.Input(m.ClientA, "MainUI.OnStopHorizontal");
            m.Run(2);

            // The server has the heading A last sent while turning; B's copy of A's car gets it by the synced result and
            // eases towards it (a tenth of the gap a step).
            float turned = Convert.ToSingle(m.Player(m.ClientA, A, "transform.eulerAngles.y"));
            float onServer = Convert.ToSingle(m.Player(m.Server, A, "transform.eulerAngles.y"));
            Assert.InRange(onServer, 30, turned);
            Assert.InRange(Convert.ToSingle(m.Player(m.ClientB, A, "transform.eulerAngles.y")), onServer / 2, onServer + 0.1f);
        }
    }

    #region Damage, death, respawn
    [Fact]
    public void DamageAClientReportsLowersTheHpOnTheServerAndOnEveryClient()
    {
        using (var m = new Match())
        {
            Assert.All(m.All, w => Assert.Equal((short)1200, m.Hp(w, A)));

            // A's car is hit by B for 200: A's client sends it (CmdSendDamage) on its next send.
            m.Hit(A, 200, B);
            m.Run(0.5f);

            Assert.All(m.All, w => Assert.Equal((short)1000, m.Hp(w, A)));
            Assert.All(m.All, w => Assert.Equal((short)1200, m.Hp(w, B)));
        }
    }

    [Fact]
    public void AKillIsCountedForTheKillerTheTankerHealsAndTheDeathReachesEveryClient()
    {
        using (var m = new Match())
        {
            m.Hit(B, 300, A);
            m.Run(0.5f);
            m.Hit(A, 5000, B);
            m.Run(0.5f);

            foreach (var w in m.All)
            {
                Assert.Equal((short)0, m.Hp(w, A));
                Assert.Equal(true, m.Player(w, A, "carProps.IsDie"));
                Assert.Equal((ushort)1, m.Player(w, A, "countDead"));
                Assert.Equal((ushort)1, m.Player(w, B, "countKilled"));
                Assert.Equal((ushort)0, m.Player(w, B, "countDead"));
                // The killer drives a Tanker: it gets ConfigUtility's recoverHpOnKill (50) back.
                Assert.Equal((short)950, m.Hp(w, B));
            }
        }
    }

    [Fact]
    public void ADeadCarRespawnsAfterTheRespawnTimeWithFullHp()
    {
        using (var m = new Match())
        {
            float respawn = Convert.ToSingle(m.Server.Call(nameof(BattleSide.Config), "configGameLogic.record.TimeRespawn"));
            m.Hit(A, 5000, B);
            m.Run(respawn - 1);
            Assert.All(new[] { m.Server, m.ClientA }, w => Assert.Equal(true, m.Player(w, A, "carProps.IsDie")));

            m.Run(2);
            foreach (var w in m.All)
            {
                Assert.Equal(false, m.Player(w, A, "carProps.IsDie"));
                Assert.Equal((short)1200, m.Hp(w, A));
                Assert.Equal((ushort)1, m.Player(w, A, "countDead"));
            }
        }
    }

    [Fact]
    public void ARespawnForGemsTheGameServerGrantsRespawnsTheCarAtOnce()
    {
        using (var m = new Match())
        {
            var gems = new SFSArray();
            gems.AddInt(39);
            m.Game.SetReply((int)SGSFRequestType.RESPAWN, gems);
            m.Hit(A, 5000, B);
            m.Run(1);
            m.Input(m.ClientA, "MainGameNotification.OnClickedRespawnNow");
            m.Run(1);

            Assert.All(m.All, w => Assert.Equal(false, m.Player(w, A, "carProps.IsDie")));
            // The next respawn costs the config's second price.
            Assert.Equal("2", m.ClientA.Call(nameof(BattleSide.Shown), "MainGameNotification/lbRespawnGemCost"));
        }
    }
    #endregion

    [Fact]
    public void AMedkitTheCarsTriggerMeetsHealsItOnEveryClient()
    {
        using (var m = new Match())
        {
            m.Hit(A, 500, B);
            m.Run(0.5f);
            // The map's medkit (its item point's), handed to A's car's trigger as the README's line does: the server heals.
            m.Input(m.ClientA, "on uid-a CarEventHandler.OnTriggerEnter ItemPool/MedkitItem");
            m.Run(0.5f);

            short healed = (short)m.Hp(m.Server, A);
            Assert.InRange(healed, 701, 1200);
            Assert.All(m.All, w => Assert.Equal(healed, m.Hp(w, A)));
        }
    }

    [Fact]
    public void RepairUsedInAMatchRaisesTheCarsHpOnTheServerAndTheOtherClient()
    {
        // Both players chose the support skill Repair (ConfigSupportSkill id 2) before the battle.
        using (var m = new Match(skill: 2))
        {
            m.Hit(A, 300, B);
            m.Run(2);
            Assert.All(m.All, w => Assert.Equal((short)900, m.Hp(w, A)));

            // A's client asks the server to heal (CmdRepairSkill), which heals a step an interval and sends the HP on.
            m.Input(m.ClientA, "MainUI.UseSupportSkill");
            m.Run(3);

            short healed = (short)m.Hp(m.Server, A);
            Assert.InRange(healed, 901, 1200);
            Assert.Equal(healed, m.Hp(m.ClientB, A));
        }
    }

    [Fact]
    public void APlayerWhoQuitsGoesToTheGarageAndTheMatchGoesOnForTheOther()
    {
        using (var m = new Match())
        {
            m.Input(m.ClientB, "GameOptionUI.OnClickedQuit");
            m.Run(3);

            Assert.Equal("scene_garage", m.ClientB.Call(nameof(BattleSide.Scene)));
            Assert.All(new[] { m.Server, m.ClientA }, w => Assert.Null(m.Player(w, B, "unetId")));
            m.Hit(A, 200, B);
            m.Run(0.5f);
            Assert.All(new[] { m.Server, m.ClientA }, w => Assert.Equal((short)1000, m.Hp(w, A)));
        }
    }

    [Fact]
    public void RetryAfterAPauseTakesThePlayerBackWithItsKillsAndOnceTheServerHasGoneTellsTheGameHadFinished()
    {
        using (var m = new Match())
        {
            m.Hit(B, 5000, A);
            m.Run(1);
            m.Input(m.ClientA, "OverloadUnet.OnApplicationPause true");
            m.Run(1);
            Assert.All(new[] { m.Server, m.ClientB }, w => Assert.Equal(0, w.Call(nameof(BattleSide.Cars), A)));
            m.Input(m.ClientA, "OverloadUnet.OnApplicationPause false");
            m.Run(1);
            Assert.Equal("Could not connect to server!", m.ClientA.Call(nameof(BattleSide.Shown), Box));

            // Retry: the battle server, still in the room (its spectator), takes the car back with the saved kills.
            m.Input(m.ClientA, "UIMessageBox.OnClickedButton1");
            m.Run(2);
            Assert.All(m.All, w => Assert.Equal(1, w.Call(nameof(BattleSide.Cars), A)));
            Assert.All(m.All, w => Assert.Equal((ushort)1, m.Player(w, A, "countKilled")));

            // The battle server goes: the connection drops, and Retry finds the match over.
            m.Server.Call(nameof(BattleSide.Stop));
            m.Run(1);
            Assert.Equal("Could not connect to server!", m.ClientA.Call(nameof(BattleSide.Shown), Box));
            m.Input(m.ClientA, "UIMessageBox.OnClickedButton1");
            m.Run(1);
            Assert.Equal("Game had finished already!", m.ClientA.Call(nameof(BattleSide.Shown), Box));
        }
    }

    [Fact]
    public void InATeamMatchAQuitterIsCountedByItsSideAndTheMatchEndsOnASideLeftEmpty()
    {
        using (var m = new Match(mode: 1, group: "customteam", third: true))
        {
            // A leaves team A with C (the game server's team variables): the match goes on.
            m.Input(m.ClientA, "GameOptionUI.OnClickedQuit");
            m.Run(2);
            Assert.Equal(false, m.Server.Call(nameof(BattleSide.Observer), "isEndGame"));

            // B leaves team B empty: the match ends.
            m.Input(m.ClientB, "GameOptionUI.OnClickedQuit");
            m.Run(2);
            Assert.Equal(true, m.Server.Call(nameof(BattleSide.Observer), "isEndGame"));
        }
    }

    [Fact]
    public void InACustomCaptureRoomTheSideLeftWhenTheOtherEmptiesIsTheWinner()
    {
        using (var m = new Match(mode: 2, group: "customteamcapture", third: true))
        {
            m.Input(m.ClientB, "GameOptionUI.OnClickedQuit");
            m.Run(2);
            Assert.Equal(true, m.Server.Call(nameof(BattleSide.Observer), "isEndGame"));
            Assert.All(new[] { m.ClientA, m.ClientC }, w => Assert.Equal(1, w.Call(nameof(BattleSide.Wins))));
        }
    }

    #region Capture the point
    static float CaptureTime(Match m, string field) =>
        Convert.ToSingle(m.Server.Call(nameof(BattleSide.Config), "configCapturePoint.Records.0." + field));

    [Fact]
    public void ThePointIsTakenAfterTheCaptureTimeAndScoresEachCountUp()
    {
        using (var m = new Match(mode: 2))
        {
            float capture = CaptureTime(m, "timeRequireCapture"), countUp = CaptureTime(m, "timeCountUp");
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, true);
            m.Run(capture - 0.5f);
            Assert.All(m.All, w => Assert.Equal((sbyte)-1, w.Call(nameof(BattleSide.Point), "syncTeamCaptured")));

            m.Run(1);
            Assert.All(m.All, w => Assert.Equal((sbyte)0, w.Call(nameof(BattleSide.Point), "syncTeamCaptured")));

            m.Run(3 * countUp);
            Assert.All(m.All, w => Assert.Equal((sbyte)3, w.Call(nameof(BattleSide.Point), "pointTeamA")));
            Assert.All(m.All, w => Assert.Equal((sbyte)0, w.Call(nameof(BattleSide.Point), "pointTeamB")));
        }
    }

    [Fact]
    public void LeavingBeforeTheCaptureTimeLeavesThePointNeutral()
    {
        using (var m = new Match(mode: 2))
        {
            float capture = CaptureTime(m, "timeRequireCapture");
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, true);
            m.Run(capture - 1);
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, false);
            m.Run(capture);
            Assert.All(m.All, w => Assert.Equal((sbyte)-1, w.Call(nameof(BattleSide.Point), "syncTeamCaptured")));
        }
    }

    [Fact]
    public void AnOwnedPointChangesHandsOnlyWithNoOwnerInsideAndAfterTheStopTime()
    {
        using (var m = new Match(mode: 2))
        {
            float capture = CaptureTime(m, "timeRequireCapture"), stop = CaptureTime(m, "timeStopCaptured");
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, true);
            m.Run(capture + 0.5f);

            // B comes in while A holds the point: nothing changes.
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), B, true);
            m.Run(stop + 1);
            Assert.Equal((sbyte)0, m.Server.Call(nameof(BattleSide.Point), "syncTeamCaptured"));
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), B, false);

            // With A gone, B takes it over after the stop time; A coming back during that time stops the takeover.
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, false);
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), B, true);
            m.Run(stop - 1);
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, true);
            m.Run(stop);
            Assert.All(m.All, w => Assert.Equal((sbyte)0, w.Call(nameof(BattleSide.Point), "syncTeamCaptured")));

            m.Server.Call(nameof(BattleSide.CapturePointTrigger), A, false);
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), B, false);
            m.Server.Call(nameof(BattleSide.CapturePointTrigger), B, true);
            m.Run(stop - 0.5f);
            Assert.Equal((sbyte)0, m.Server.Call(nameof(BattleSide.Point), "syncTeamCaptured"));
            m.Run(1);
            Assert.All(m.All, w => Assert.Equal((sbyte)1, w.Call(nameof(BattleSide.Point), "syncTeamCaptured")));
        }
    }
    #endregion

    #region End of match
    [Fact]
    public void WhenTheTimeRunsOutTheServerReportsTheResultAndTheClientsEndTheGame()
    {
        using (var m = new Match(gameTime: 4))
        {
            m.Hit(A, 5000, B);
            m.Run(12);

            Assert.All(new[] { m.ClientA, m.ClientB }, w => Assert.Equal(true, w.Call(nameof(BattleSide.Observer), "isEndGame")));
            var report = Assert.Single(m.Reports().Where(r => r.StartsWith("REWARD_MATCH")));
            // Not enough players for a team result (solo deathmatch ranks instead), not custom; then per player, ranked
            // by kills: user id, kills, deaths, best kill streak, assists, minutes played, result (none in solo: the winner
            // gets RpcWinPlayer), car id, damage dealt, cars destroyed.
            Assert.Equal("REWARD_MATCH [False,False,[uid-b,uid-a],[1,0],[0,1],[1,0],[0,0],[0,0],[],[0,0],[5000,0],[1,0]]", report);
            Assert.All(new[] { m.ClientA, m.ClientB }, w => Assert.Equal(0, w.Call(nameof(BattleSide.Observer), "currentTimeInGame")));
            // Each client shows the ranking, the winner first.
            const string Row = "RankingUI/rankingSoloContent/rankSlotSoloPrefab(Clone)";
            Assert.All(new[] { m.ClientA, m.ClientB }, w => Assert.Equal(new[] { "uid-b", "1", "uid-a", "0" },
                new[] { Row + "/lbPlayername", Row + "/lbKill", Row + "[2]/lbPlayername", Row + "[2]/lbKill" }.Select(p => w.Call(nameof(BattleSide.Shown), p))));
        }
    }

    [Fact]
    public void ACustomRoomEndsWithNoRewardReport()
    {
        using (var m = new Match(gameTime: 4, group: "customsolo"))
        {
            m.Run(12);

            Assert.All(new[] { m.ClientA, m.ClientB }, w => Assert.Equal(true, w.Call(nameof(BattleSide.Observer), "isEndGame")));
            Assert.All(new[] { m.ClientA, m.ClientB }, w => Assert.Equal(true, w.Call(nameof(BattleSide.Observer), "gotCheckMatchResponse")));
            Assert.DoesNotContain(m.Reports(), r => r.StartsWith("REWARD_MATCH"));
        }
    }
    #endregion
}
