using System;
using System.Collections.Generic;
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using SmartFoxStandIn;
using UnityEngine;
using Xunit;

// The game's SmartFox layer (OverloadSFS over SGSFBaseExtensionManager, the $SG requests, replies and
// pushed messages) against the stand-in game server, with frames run by the stand-in engine.
[Collection("StandIn engine")]
public class SmartFoxLayerTests : IDisposable
{
    readonly GameServer server;
    readonly OverloadSFS sfs;

    /// <summary>
    /// The order matters: the engine is reset first, SceneBuilder is set before the first scene
    /// loads because loading calls it, and OverloadSFS.Instance is read only after the scene has
    /// created it.
    /// </summary>
    public SmartFoxLayerTests()
    {
        StandIn.Reset();
        server = GameServer.Reset();
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        StandIn.SceneBuilder = scene =>
        {
            StandIn.Root("OverloadSFS", typeof(OverloadSFS));
            // Only the login scene gets a UIManager, which holds the message box that later tests
            // read.
            if (scene == SceneName.Login) StandIn.Root("UIRoot", typeof(UIManager));
        };
        StandIn.LoadFirstScene(SceneName.Login);
        sfs = OverloadSFS.Instance;
        // The server listens on its own port, so the client must be aimed at it before any
        // Connect.
        sfs.host = "localhost";
        sfs.port = server.Port;
    }

    public void Dispose()
    {
        StandIn.Reset();
    }

    // Connects and logs in as the login scene does: CONNECTION -> LoginRequest, LOGIN -> PlayerMe.
    void LogIn(string name)
    {
        sfs.OnConnectionListener = ok => SFSUtils.Login(name, string.Empty, sfs.zone);
        sfs.OnLoginListener = (zone, user, data) =>
            Singleton<SGPlayersManager>.Instance.CreatePlayerMe(user, user.Name, user.Name, string.Empty, string.Empty, 7);
        sfs.Connect();
        StandIn.RunFrames(3);
        Assert.Equal(name, Singleton<SGPlayersManager>.Instance.PlayerMe.UserId);
    }

    /// <summary>
    /// Builds a request or message body in argument order. Ints become Int entries and strings
    /// become UTF strings. Anything else is cast to ISFSArray, so a long, short or bool argument
    /// would throw InvalidCastException.
    /// </summary>
    static SFSArray Body(params object[] values)
    {
        var body = new SFSArray();
        foreach (object v in values)
        {
            if (v is int) body.AddInt((int)v);
            else if (v is string) body.AddUtfString((string)v);
            else body.AddSFSArray((ISFSArray)v);
        }
        return body;
    }

    [Fact]
    public void ARequestIsAnsweredThroughItsTypedResponse()
    {
        LogIn("player1");
        PlayerProperty property = Singleton<SGPlayersManager>.Instance.PlayerMe.Property;
        // The reply body is gems then coins, the two totals asserted below.
        server.SetReply((int)SGSFRequestType.BUY_COIN, Body(40, 1200));

        var got = new List<KeyValuePair<SGSFRequestUnit.State, BuyCoinResponse>>();
        sfs.Request<BuyCoinResponse>(new BuyCoinRequest(3), (res, state, unit) => got.Add(new KeyValuePair<SGSFRequestUnit.State, BuyCoinResponse>(state, res)));
        StandIn.RunFrames(2);

        // Last is the BUY_COIN request; the login request arrived before it.
        ReceivedRequest sent = server.Received.Last();
        Assert.Equal("$SG", sent.Command);
        Assert.Equal((int)SGSFRequestType.BUY_COIN, sent.RequestType);
        Assert.Equal(3, sent.Body.GetInt(0));
        Assert.Equal(SGSFRequestUnit.State.Completed, got.Single().Key);
        Assert.Equal(SGSFErrorCode.SUCCESS, got.Single().Value.ErrorCode);
        Assert.Equal(40, property.Gem);
        Assert.Equal(1200, property.Coin);
        // A completed request is removed from the manager, so nothing waits on it any more.
        Assert.Empty(sfs.RequestManager);

        // A request nobody handed a reply for ends with the server's error reply; its body is not read.
        got.Clear();
        // With no reply set, the server answers with its error code, and the player's gems keep
        // the 40 from the first reply.
        server.ClearReplies();
        sfs.Request<BuyCoinResponse>(new BuyCoinRequest(3), (res, state, unit) => got.Add(new KeyValuePair<SGSFRequestUnit.State, BuyCoinResponse>(state, res)));
        StandIn.RunFrames(2);
        Assert.Equal(SGSFRequestUnit.State.Completed, got.Single().Key);
        Assert.Equal((SGSFErrorCode)server.ErrorCode, got.Single().Value.ErrorCode);
        Assert.Equal(40, property.Gem);
    }

    [Fact]
    public void AnotherProgramIsAnsweredFromItsOwnReplyFileItsRepliesInTurn()
    {
        // Another program (a world of its own) hands the server its reply file: two replies to PURCHASE_CAR, the last repeating.
        string replies = "{ \"$SG\": { \"" + (int)SGSFRequestType.PURCHASE_CAR + "\": [ { \"body\": [ 40, 900, \"0,1\" ] }, { \"body\": [ 10, 300, \"0,1,2\" ] } ] } }";
        // BattleSide.BuyCar runs in the other world, makes 3 purchase calls to this server's port,
        // and returns each reply as text.
        using (var other = new BattleWorld())
            Assert.Equal(new[] { "40 900 0,1", "10 300 0,1,2", "10 300 0,1,2" }, other.Call<string[]>(nameof(BattleSide.BuyCar), server.Port, replies, 3));
        // All three calls reached this server even though the replies came from the other
        // program's file.
        Assert.Equal(3, server.Received.Count(r => r.RequestType == (int)SGSFRequestType.PURCHASE_CAR));
    }

    [Fact]
    public void RepliesFindTheirRequestByIdAndErrorCodesReachTheCaller()
    {
        LogIn("player1");
        server.SetReply((int)SGSFRequestType.BUY_COIN, Body(1, 2));
        server.SetReply((int)SGSFRequestType.RESPAWN, Body(5), (int)SGSFErrorCode.NOT_ENOUGH_GEM);

        // A reply naming the second request arrives before the first request's own reply.
        var second = new BuyCoinRequest(2);
        // The reply header, in order: a true flag, error code 0, the request id to match, and the
        // request type. The $D body gives 88 coins.
        var early = new SFSArray();
        early.AddBool(true);
        early.AddInt(0);
        early.AddUtfString(second.RequestId);
        early.AddInt((int)SGSFRequestType.BUY_COIN);
        var earlyParams = new SFSObject();
        earlyParams.PutSFSArray("$H", early);
        earlyParams.PutSFSArray("$D", Body(77, 88));
        // Sent before the requests exist, and handled only when frames run, after all three
        // requests are registered.
        server.SendExtensionResponse("player1", "$SG", earlyParams);

        var coins = new Dictionary<string, int>();
        var calls = 0;
        // calls counts every callback, so a second reply for the same request would show up as a
        // third call.
        sfs.Request<BuyCoinResponse>(new BuyCoinRequest(1), (res, state, unit) => { calls++; coins["first"] = res.userCoin; });
        sfs.Request<BuyCoinResponse>(second, (res, state, unit) => { calls++; coins["second"] = res.userCoin; });
        SGSFErrorCode respawnError = SGSFErrorCode.NONE;
        sfs.Request<RespawnResponse>(new RespawnRequest(), (res, state, unit) => respawnError = res.ErrorCode);
        StandIn.RunFrames(2);

        // The second request's own reply came after it had completed, and was dropped.
        Assert.Equal(2, calls);
        Assert.Equal(2, coins["first"]);
        Assert.Equal(88, coins["second"]);
        Assert.Equal(SGSFErrorCode.NOT_ENOUGH_GEM, respawnError);
        // The respawn reply's body of 5 is ignored because it came with an error code.
        Assert.NotEqual(5, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem);

        // Every spelling of success is the one code 0.
        foreach (SGSFErrorCode ok in new[] { SGSFErrorCode.NONE, SGSFErrorCode.SUCCESS, SGSFErrorCode.OK, SGSFErrorCode.NO_ERROR, SGSFErrorCode.NO_ERR })
            Assert.Equal(0, (int)ok);
        Assert.Equal(0, (int)SGResponseError.CODE_ERROR.SUCCESS);
    }

    [Fact]
    public void RequestsMadeTogetherCarryDistinctIds()
    {
        // The request manager keeps one request an id, so a second one under the same id would never get its reply.
        var ids = Enumerable.Range(0, 250).Select(i => new BuyCoinRequest(1).GetRequestId()).ToList();
        Assert.Equal(ids.Count, ids.Distinct().Count());
    }

    [Fact]
    public void AnUnansweredRequestIsDroppedAfterItsTimeout()
    {
        // Connected but not logged in: the server ignores the request.
        sfs.Connect();
        StandIn.RunFrames(2);
        bool called = false;
        // The last argument, 2, is the timeout in seconds. At 1.5 s the request is still waiting,
        // and by 2.5 s it is gone without its callback ever running.
        sfs.Request<BuyCoinResponse>(new BuyCoinRequest(1), (res, state, unit) => called = true, null, 2);

        StandIn.RunSeconds(1.5f);
        Assert.Equal(SGSFRequestUnit.State.Requesting, sfs.RequestManager.Values.Single().StateStatus);
        StandIn.RunSeconds(1f);
        Assert.Empty(sfs.RequestManager);
        Assert.False(called);
    }

    [Fact]
    public void PushedMessagesReachTheirHandlers()
    {
        LogIn("player1");
        PlayerMeModel me = Singleton<SGPlayersManager>.Instance.PlayerMe;
        // The observer must exist before the message arrives, since the match result handler sets
        // its flag.
        var observer = new GameObject("MainGameObserver").AddComponent<MainGameObserver>();

        // The match result: the reward for ExpUI, the new totals, and the end of the wait for it.
        server.SendMessage("player1", (int)SGSFMessageFromServerType.REWARD_MATCH,
            Body(100, 50, 150, 75, 20, 10, 30, 15, 1, 900, 300, 4, 1050, 375, 5, 1, 6));
        StandIn.RunFrames(2);
        Assert.True(observer.gotCheckMatchResponse);
        Assert.True(me.Property.HasReward);
        Assert.Equal(150, ExpUI.rewardEXP);
        Assert.Equal(100, ExpUI.baseRewardEXP);
        Assert.Equal(900, ExpUI.userCurrentExp);
        Assert.Equal(4, ExpUI.userCurrentLevel);
        Assert.Equal(new[] { 1050, 375, 5, 1, 6 },
            new[] { me.Property.Exp, me.Property.Coin, me.Property.Level, me.Property.LootLevelUp, me.Property.LimitMatches });

        // A match that gave no reward still ends the wait.
        observer.gotCheckMatchResponse = false;
        me.Property.HasReward = false;
        // A message with no body. The flag clears, but no reward is recorded.
        server.SendMessage("player1", (int)SGSFMessageFromServerType.REWARD_MATCH, null, 1);
        StandIn.RunFrames(2);
        Assert.True(observer.gotCheckMatchResponse);
        Assert.False(me.Property.HasReward);

        // Daily quest progress: counts change, listeners hear of it, a quest reaching its target completes once.
        SGConfigManager.configDailyQuest = new ConfigDailyQuest();
        // The quest's id and target come from the game's daily quest config, so the test follows
        // whatever the first record holds.
        SGConfigManager.configDailyQuest.LoadFromAssetPath("Configs/ConfigDailyQuest");
        ConfigDailyQuestRecord quest = SGConfigManager.configDailyQuest.Records[0];
        me.DailyQuest.dictQuest[quest.id] = 0;
        var completed = new List<int>();
        int changes = 0;
        me.DailyQuest.OnCompleteQuest += id => completed.Add(id);
        me.Property.dailyQuestCountChanged += () => changes++;
        // Sends target-1, target and target+1 in turn. Each send changes the count, but only the
        // step that reaches the target completes the quest.
        foreach (int count in new[] { quest.target - 1, quest.target, quest.target + 1 })
        {
            var entry = new SFSObject();
            entry.PutInt(PlayerDailyQuest.KEY_QUEST_ID, quest.id);
            entry.PutInt(PlayerDailyQuest.KEY_QUEST_COUNT, count);
            var list = new SFSArray();
            list.AddSFSObject(entry);
            server.SendMessage("player1", (int)SGSFMessageFromServerType.DAILY_QUEST, Body(list));
            StandIn.RunFrames(2);
        }
        Assert.Equal(quest.target + 1, me.DailyQuest.dictQuest[quest.id]);
        Assert.Equal(3, changes);
        Assert.Equal(new[] { quest.id }, completed);
    }

    [Fact]
    public void TheBattleServerReportsTheMatchWithOneWayMessages()
    {
        LogIn("battle_7777");
        // Builds a one-element array holding a short, for the per-player stat lists.
        Func<short, ISFSArray> shorts = v => { var a = new SFSArray(); a.AddShort(v); return a; };
        var ids = new SFSArray();
        ids.AddUtfString("player1");
        var result = new SFSArray();
        result.AddByte(0);
        // Body positions: 0 and 1 are the two flags, 2 is the player ids, 3 to 7 are the short
        // lists (7 holds 5), 8 is the result bytes, and 9 to 11 are the int bodies (10 holds 900).
        sfs.SendMessageToServer(new MessageRequestRewardMatch(true, false, ids, shorts(3), shorts(1), shorts(2), shorts(4),
            shorts(5), result, Body(2), Body(900), Body(1)));
        sfs.SendMessageToServer(new MessageRequestConsumeStamina(12, 2));
        sfs.SendMessageToServer(new MessageRequestLimitMatch("player1", 4));
        // Without a count the LIMIT_MATCH body has only the player id; with one, the count is at
        // index 1.
        sfs.SendMessageToServer(new MessageRequestLimitMatch("player1"));

        List<ReceivedRequest> sent = server.Received.ToList();
        Assert.All(sent, r => Assert.True(r.IsMessage));
        Assert.Equal(new[] { SGSFMessageToServerType.REWARD_MATCH, SGSFMessageToServerType.CONSUME_STAMINA, SGSFMessageToServerType.LIMIT_MATCH, SGSFMessageToServerType.LIMIT_MATCH },
            sent.Select(r => (SGSFMessageToServerType)r.RequestType));
        ISFSArray match = sent[0].Body;
        Assert.True(match.GetBool(0));
        Assert.False(match.GetBool(1));
        Assert.Equal("player1", match.GetSFSArray(2).GetUtfString(0));
        Assert.Equal(5, match.GetSFSArray(7).GetShort(0));
        Assert.Equal(900, match.GetSFSArray(10).GetInt(0));
        Assert.Equal(new[] { 12, 2 }, new[] { sent[1].Body.GetInt(0), sent[1].Body.GetInt(1) });
        Assert.Equal(4, sent[2].Body.GetInt(1));
        Assert.Equal(1, sent[3].Body.Size());
        // The server answers none of them.
        StandIn.RunFrames(2);
        // One-way messages are never added to the request manager, so no reply is waited for.
        Assert.Empty(sfs.RequestManager);
    }

    [Fact]
    public void ALostConnectionEndsTheSessionBackAtLogin()
    {
        LogIn("player1");
        // Joins the lobby so the test can check that leaving takes effect.
        SFSUtils.JoinRoom(GameServer.LOBBY_NAME, false);
        StandIn.RunFrames(2);
        Assert.Contains("player1", server.UsersInRoom(GameServer.LOBBY_NAME));
        // Leaving is checked with no frames run between, so the server sees it at once.
        sfs.LeaveLastJoinedRoom();
        Assert.DoesNotContain("player1", server.UsersInRoom(GameServer.LOBBY_NAME));

        // The server drops the player; the next request tells of it, and closing the message goes back to login.
        server.DisconnectUser("player1");
        // One frame lets the client notice the drop; the request made after it is what brings up
        // the error message.
        StandIn.RunFrames(1);
        sfs.Request(new BuyCoinRequest(1));
        Assert.Equal("Network Error! Please Re-Login", UIManager.messageBox.lbMessage.text);
        UIManager.messageBox.OnClickedButton1();
        StandIn.RunFrames(1);
        Assert.False(sfs.SFS.IsConnected);
        Assert.Null(Singleton<SGPlayersManager>.Instance.PlayerMe);
        // Closing the message sends the client to the loading scene with the login scene as its
        // next stop.
        Assert.Equal(SceneName.Loading, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(SceneName.Login, LoadingSceneController.sceneLoad);
        // The manager outlives the scene, and the new scene's own copy gives way to it.
        Assert.Same(sfs, OverloadSFS.Instance);
        Assert.False(OverloadSFS.isServerHeadless);
    }
}
