// The stand-in game server's plain part of a match, NOT the real zone extension's: quick play puts a player in a waiting
// game room of group "quicksolo" (made when none waits) with the variables the client reads; a room that holds the players
// a match needs starts (StartRoom, for any game room): gameStarted and prepareBattle with its countdown, the battle server
// program launched for it with the launcher's arguments (-port P -room R -pass X -sec S, P a free port of this machine),
// and once the countdown is over and that battle server (logged in with the secret S) has joined the room, prepareBattle
// false with its host and port. The battle server listens once its client has taken the join in, at its next sync (the
// first step of its ProcessEvents), so the players are sent there no sooner. The battle server's match report
// (REWARD_MATCH) is answered to each player of its room with the push of that player's reply file ("messages"), else with
// the error push. Map, mode, match time and countdown are the start's options; who wins and what a match gives are never
// decided here.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Sfs2X.Entities.Data;

namespace SmartFoxStandIn
{
    public sealed partial class GameServer
    {
        const string QuickGroup = "quicksolo";
        /// <summary>The players a quick room starts with (a battle needs two).</summary>
        const int QuickPlayers = 2;
        const string MatchReport = "REWARD_MATCH";

        /// <summary>Quick play's room: the map id and game mode, the match time and the countdown in seconds (the start's options).</summary>
        public int QuickMap { get; set; }
        public int QuickMode { get; set; }
        public int QuickTime { get; set; }
        public int QuickCountdown { get; set; }

        /// <summary>Runs the battle server program of a started room with the launcher's arguments (the start sets it; unset,
        /// none comes). It is called off the server's lock.</summary>
        public Action<string[]> LaunchBattleServer { get; set; }

        /// <summary>Resolves a one-way message's name to its number: a report to the server (toServer) or a message the server
        /// pushes; the game side sets it (from its SGSFMessageToServerType and SGSFMessageFromServerType).</summary>
        public Func<string, bool, int> MessageTypeResolver { get; set; }

        /// <summary>quickPlay (its params p): the user joins a waiting quick room (made when none waits), which starts once it
        /// holds the players a match needs.</summary>
        void QuickPlay(SUser u, ISFSObject p)
        {
            SRoom r = rooms.Find(x => x.GroupId == QuickGroup && x.Vars.ContainsKey("gameStarted") && !(bool)x.Vars["gameStarted"]);
            if (r == null)
            {
                string name = "quick" + (lastRoomId + 1);
                CreateRoom(name, QuickGroup, true, 20, 0, Guid.NewGuid().ToString("N"));
                r = RoomByName(name);
                SetRoomVars(r, Pairs(Data("gameStarted", false, "mapId", QuickMap, "gameMode", QuickMode, "gameTime", QuickTime)));
            }
            if (Sit(u, r, p) && r.Players >= QuickPlayers) StartRoom(r, QuickCountdown);
        }

        /// <summary>The room's match starts: its countdown (one update a second) and its battle server program, launched now.</summary>
        void StartRoom(SRoom r, int countdown)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            r.BattlePort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            r.Secret = Guid.NewGuid().ToString("N");
            r.Countdown = countdown;
            SetRoomVars(r, Pairs(Data("gameStarted", true, "roomInstanced", true, "prepareBattle", true, "timeCountdown", countdown)));
            if (countdown > 0) r.Timer = new Timer(_ => CountDown(r), null, 1000, 1000);
            string[] args = { "-port", r.BattlePort.ToString(), "-room", r.Name, "-pass", r.Password ?? "", "-sec", r.Secret };
            Action<string[]> launch = LaunchBattleServer;
            if (launch == null) return;
            Task.Run(() =>
            {
                try { launch(args); }
                catch (Exception e) { Warn("the battle server of room " + r.Name + " was not launched: " + e.Message); }
            });
        }

        void CountDown(SRoom r)
        {
            lock (gate)
            {
                if (r.Countdown <= 0) return;
                SetRoomVars(r, Pairs(Data("timeCountdown", --r.Countdown)));
                if (r.Countdown > 0) return;
                r.Timer.Dispose();
                Ready(r);
            }
        }

        /// <summary>A client's ProcessEvents begins: a battle server that has joined its room takes the join in now.</summary>
        void Synced(SUser u)
        {
            foreach (SRoom r in rooms.Where(x => x.BattleServer == u && !x.BattleServerIn))
            {
                r.BattleServerIn = true;
                Ready(r);
            }
        }

        /// <summary>Once the countdown is over and the battle server is in: the players go to it.</summary>
        void Ready(SRoom r)
        {
            if (r.Countdown <= 0 && r.BattleServerIn)
                SetRoomVars(r, Pairs(Data("prepareBattle", false, "host", "127.0.0.1", "port", r.BattlePort)));
        }

        /// <summary>A one-way message (of the battle server): its match report is answered to each other player of its game
        /// rooms with the push of that player's reply file, else with the error push.</summary>
        void Report(SUser u, ReceivedRequest record)
        {
            if (MessageTypeResolver == null || record.RequestType != MessageTypeResolver(MatchReport, true)) return;
            int push = MessageTypeResolver(MatchReport, false);
            foreach (SRoom r in rooms.Where(x => x.IsGame && x.Users.Contains(u)))
            {
                foreach (SUser player in r.Users.Where(p => p != u && r.PlayerIds[p] > 0))
                {
                    Turns<SgReply> handed;
                    SgReply reward = player.Session.Replies.Messages.TryGetValue(MatchReport, out handed) ? handed.Take() : null;
                    SendMessage(player.Name, push, reward == null ? null : reward.Body, reward == null ? ErrorCode : reward.ErrorCode);
                }
            }
        }
    }
}
