// A plain stand-in game server, NOT the real SmartFox server or its zone extension: one for every program on
// this machine. The first program started hosts it (Host: on 127.0.0.1 at the port the start gives); the Sfs2X
// stand-in's connections, of this program and of the others, reach it over a socket (Link.cs), requests and events
// crossing as typed data; the clients apply the rooms and users it sends. It accepts any connection and any login (the
// user's name is the login name), holds rooms ("The Lobby" in group "lobby" from the start), joins and
// leaves, relays public and private messages, room and user variable changes and invitations, and
// answers every extension request: with the reply handed to it for that request (from the reply file of the
// user's program, see ReplyFile.cs, else by a test), else with an error reply, so no request hangs. It runs no game rules
// (prices, rewards, who wins): a test or the reply file plays that part through the methods below. Its plain part of a
// match (quick play's rooms, a started room's battle server, the match report's answer) is in Matches.cs, custom rooms
// in CustomRooms.cs, the buddy list in Buddies.cs. A battle server's program says so when it connects: its user is its
// game room's spectator, in no seat and no player count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace SmartFoxStandIn
{
    /// <summary>An extension request the server received (a copy of what was sent).</summary>
    public sealed class ReceivedRequest
    {
        public string UserName { get; internal set; }
        public string Command { get; internal set; }
        public ISFSObject Params { get; internal set; }
        /// <summary>The room the request was sent to, or -1 (zone level).</summary>
        public int RoomId { get; internal set; }
        /// <summary>For "$SG": the request or one-way message type from the "$H" header, else -1.</summary>
        public int RequestType { get; internal set; }
        /// <summary>For "$SG": true for a one-way message ("$H" [false, type]).</summary>
        public bool IsMessage { get; internal set; }
        /// <summary>For "$SG": the "$D" body.</summary>
        public ISFSArray Body { get; internal set; }
    }

    public sealed partial class GameServer
    {
        public const string COMMAND_SG = "$SG";
        public const string LOBBY_NAME = "The Lobby";
        public const string LOBBY_GROUP = "lobby";

        static GameServer instance;
        static readonly object instanceGate = new object();
        static string programReplies;

        /// <summary>The server this program hosts, or null (another program hosts it).</summary>
        public static GameServer Instance
        {
            get { lock (instanceGate) return instance; }
        }

        /// <summary>Hosts the server on 127.0.0.1 at this port, unless this program hosts one already or another program
        /// holds the port (and so hosts it); returns the port of the server this program's connections reach.</summary>
        public static int Host(int port)
        {
            lock (instanceGate)
            {
                if (instance != null) return instance.Port;
                try { instance = new GameServer(port); }
                catch (SocketException) { return port; }
                return instance.Port;
            }
        }

        /// <summary>Starts over with a new server of this program at a free port (no users, only The Lobby, no replies,
        /// no reply file of the program); the connections to the old one are dropped (CONNECTION_LOST with reason "reset").</summary>
        public static GameServer Reset()
        {
            GameServer old;
            lock (instanceGate)
            {
                old = instance;
                instance = new GameServer(0);
            }
            programReplies = null;
            if (old != null)
            {
                old.listener.Stop();
                lock (old.gate)
                {
                    foreach (Session s in old.sessions.ToList()) old.Drop(s, "reset");
                }
            }
            return Instance;
        }

        /// <summary>The reply file (its JSON) that this program's connections hand the server, whichever program hosts
        /// it: the server answers their users from it first. Checked when set (a FormatException or JsonException).</summary>
        public static string ProgramReplies
        {
            get { return programReplies; }
            set
            {
                if (value != null) ReplyFile.Load(new Replies(), value);
                programReplies = value;
            }
        }

        /// <summary>Whether this program is a battle server (the start in battle-server mode): its connections tell the server
        /// so, and the server holds its user in a game room as a spectator, in no seat.</summary>
        public static bool ProgramBattleServer { get; set; }

        /// <summary>The launcher's part, from any program: on the server at host:port, makes the game room (when there is
        /// none of that name) and sets its variables, as the real server does before it launches a battle server.</summary>
        public static void PrepareRoom(string host, int port, string name, string groupId, string password, IDictionary<string, object> variables)
        {
            var link = new Link(new TcpClient(host, port));
            link.Start(m => { }, () => { });
            link.Call(Data("r", "PrepareRoom", "name", name, "groupId", groupId, "password", password, "variables", Vars(variables)));
            link.Close();
        }

        #region State
        internal sealed class Session
        {
            public Link Link;
            public SUser User;
            public string Zone;
            public bool BattleServer;
            public Replies Replies = new Replies();
        }

        internal sealed class SUser
        {
            public int Id;
            public string Name, Password;
            public Session Session;
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();
        }

        internal sealed class SRoom
        {
            public int Id, MaxUsers, MaxSpectators;
            public string Name, GroupId, Password;
            public bool IsGame, IsHidden;
            /// <summary>The start's room for a battle server started by hand (PrepareRoom): a player who joins takes a seat.</summary>
            public bool SeatsOnJoin;
            /// <summary>Once started (Matches.cs): the battle server's port and secret, the countdown's seconds left, the
            /// battle server's user once it has joined and whether its client has taken the join in, the countdown's timer.</summary>
            public int BattlePort, Countdown;
            public string Secret;
            public SUser BattleServer;
            public bool BattleServerIn;
            public Timer Timer;
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();
            public readonly List<SUser> Users = new List<SUser>();
            public readonly Dictionary<SUser, int> PlayerIds = new Dictionary<SUser, int>();

            public int Players { get { return PlayerIds.Values.Count(p => p > 0); } }
            public int Spectators { get { return PlayerIds.Values.Count(p => p < 0); } }
        }

        sealed class Invite
        {
            public int Id;
            public SUser Inviter, Invitee;
        }

        readonly object gate = new object();
        readonly List<Session> sessions = new List<Session>();
        readonly List<SUser> users = new List<SUser>();
        readonly List<SRoom> rooms = new List<SRoom>();
        readonly List<Invite> invites = new List<Invite>();
        readonly List<ReceivedRequest> received = new List<ReceivedRequest>();
        readonly Replies shared = new Replies();
        readonly TcpListener listener;
        int lastUserId, lastRoomId, lastInviteId;

        GameServer(int port)
        {
            Accepting = true;
            ErrorCode = -1;
            LoginVariables = name => new Dictionary<string, object> { { "NICK_NAME", name } };
            CreateRoom(LOBBY_NAME, LOBBY_GROUP, false, 10000);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "game server" }.Start();
        }
        #endregion

        #region Settings and what tests read
        /// <summary>The port it listens at, on 127.0.0.1.</summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>When false, a connection is refused (CONNECTION with success false).</summary>
        public bool Accepting { get; set; }

        /// <summary>The error code of the reply to a request nobody handed a reply for: the "$H" error code of a
        /// "$SG" reply, the int "code" of a named command's reply. -1 by default (no success or named code).</summary>
        public int ErrorCode { get; set; }

        /// <summary>Resolves a request type name (as a reply file or SetReply may give it) to its number;
        /// the game side sets it (e.g. from its SGSFRequestType enum). Names are resolved when a request comes.</summary>
        public Func<string, int> RequestTypeResolver { get; set; }

        /// <summary>The user variables a user gets at login, by login name; by default NICK_NAME = the name.</summary>
        public Func<string, IDictionary<string, object>> LoginVariables { get; set; }

        /// <summary>Every extension request received so far, in order.</summary>
        public IList<ReceivedRequest> Received
        {
            get { lock (gate) return received.ToList(); }
        }

        /// <summary>Names of the logged-in users.</summary>
        public IList<string> UserNames
        {
            get { lock (gate) return users.Select(u => u.Name).ToList(); }
        }

        /// <summary>Names of the users in a room (empty if there is no such room).</summary>
        public IList<string> UsersInRoom(string roomName)
        {
            lock (gate)
            {
                SRoom r = RoomByName(roomName);
                return r == null ? new List<string>() : r.Users.Select(u => u.Name).ToList();
            }
        }
        #endregion

        #region Handed replies
        /// <summary>Hands the reply to every "$SG" request of this type: "$H" [true, errorCode, request id, type], "$D" body.</summary>
        public void SetReply(int requestType, ISFSArray body, int errorCode = 0)
        {
            SetReply(requestType.ToString(), body, errorCode);
        }

        /// <summary>As SetReply(int, ...), the type given as its number in text or as its name (resolved by RequestTypeResolver).</summary>
        public void SetReply(string requestType, ISFSArray body, int errorCode = 0)
        {
            lock (gate) shared.Sg[requestType] = new Turns<SgReply>(new[] { new SgReply { ErrorCode = errorCode, Body = body ?? new SFSArray() } });
        }

        /// <summary>Hands the reply to every request of this named command: an EXTENSION_RESPONSE with the same cmd and these params (give them their "code").</summary>
        public void SetReply(string command, ISFSObject parameters)
        {
            lock (gate) shared.Commands[command] = new Turns<ISFSObject>(new[] { parameters ?? new SFSObject() });
        }

        public void ClearReplies()
        {
            lock (gate)
            {
                shared.Sg.Clear();
                shared.Commands.Clear();
            }
        }

        /// <summary>The reply of the user's own reply file, else the one a test handed.</summary>
        SgReply FindReply(SUser u, int type)
        {
            return FindReply(u.Session.Replies, type) ?? FindReply(shared, type);
        }

        SgReply FindReply(Replies replies, int type)
        {
            Turns<SgReply> reply;
            if (replies.Sg.TryGetValue(type.ToString(), out reply)) return reply.Take();
            if (RequestTypeResolver == null) return null;
            foreach (KeyValuePair<string, Turns<SgReply>> named in replies.Sg)
            {
                try
                {
                    if (RequestTypeResolver(named.Key) == type) return named.Value.Take();
                }
                catch (Exception e)
                {
                    Warn("request type name '" + named.Key + "' not resolved: " + e.Message);
                }
            }
            return null;
        }
        #endregion

        #region What the server does on its own (the zone extension's part, for tests)
        /// <summary>Sends an EXTENSION_RESPONSE with this cmd and params to a logged-in user; false if there is none of that name.</summary>
        public bool SendExtensionResponse(string userName, string cmd, ISFSObject parameters)
        {
            lock (gate)
            {
                SUser u = UserByName(userName);
                if (u == null) return false;
                SendExtension(u, cmd, parameters ?? new SFSObject(), -1);
                return true;
            }
        }

        /// <summary>Pushes a "$SG" message to a logged-in user: "$H" [false, errorCode, messageType], "$D" body.</summary>
        public bool SendMessage(string userName, int messageType, ISFSArray body, int errorCode = 0)
        {
            var header = new SFSArray();
            header.AddBool(false);
            header.AddInt(errorCode);
            header.AddInt(messageType);
            return SendExtensionResponse(userName, COMMAND_SG, SgParams(header, body));
        }

        /// <summary>Creates a room; every logged-in user gets ROOM_ADD. Returns its id.</summary>
        public int CreateRoom(string name, string groupId, bool isGame = false, int maxUsers = 20, int maxSpectators = 0, string password = null, bool isHidden = false)
        {
            lock (gate)
            {
                if (RoomByName(name) != null) throw new ArgumentException("A room named '" + name + "' exists");
                var r = new SRoom
                {
                    Id = ++lastRoomId, Name = name, GroupId = groupId, IsGame = isGame, MaxUsers = maxUsers,
                    MaxSpectators = maxSpectators, Password = string.IsNullOrEmpty(password) ? null : password, IsHidden = isHidden
                };
                rooms.Add(r);
                if (!isHidden)
                {
                    foreach (SUser u in users) Post(u, Evt(SFSEvent.ROOM_ADD, "room", Info(r, false)));
                }
                return r.Id;
            }
        }

        /// <summary>Joins a logged-in user to a room (no password asked), as the zone extension does; the user gets ROOM_JOIN or ROOM_JOIN_ERROR.</summary>
        public bool JoinRoom(string userName, string roomName, bool asSpectator = false)
        {
            lock (gate)
            {
                SUser u = UserByName(userName);
                return u != null && Join(u, RoomByName(roomName), null, asSpectator, null, false);
            }
        }

        /// <summary>Takes a user out of a room, as the zone extension does; everyone in it (the user too) gets USER_EXIT_ROOM.</summary>
        public bool LeaveRoom(string userName, string roomName)
        {
            lock (gate)
            {
                SUser u = UserByName(userName);
                SRoom r = RoomByName(roomName);
                if (u == null || r == null || !r.Users.Contains(u)) return false;
                Leave(u, r);
                return true;
            }
        }

        /// <summary>Sets room variables (a null value removes one); the users in the room get one ROOM_VARIABLES_UPDATE.</summary>
        public void SetRoomVariables(string roomName, IDictionary<string, object> variables)
        {
            lock (gate)
            {
                SRoom r = RoomByName(roomName);
                if (r == null) throw new ArgumentException("No room named '" + roomName + "'");
                SetRoomVars(r, variables.Select(v => new KeyValuePair<string, object>(v.Key, v.Value)).ToList());
            }
        }

        /// <summary>Sets user variables (a null value removes one); the user and those sharing a room get USER_VARIABLES_UPDATE.</summary>
        public void SetUserVariables(string userName, IDictionary<string, object> variables)
        {
            lock (gate)
            {
                SUser u = UserByName(userName);
                if (u == null) throw new ArgumentException("No user named '" + userName + "'");
                SetUserVars(u, variables.Select(v => new KeyValuePair<string, object>(v.Key, v.Value)).ToList());
            }
        }

        /// <summary>Drops a user's connection; the user gets CONNECTION_LOST with this reason, the others USER_EXIT_ROOM.</summary>
        public bool DisconnectUser(string userName, string reason = "kick")
        {
            lock (gate)
            {
                SUser u = UserByName(userName);
                if (u == null) return false;
                Drop(u.Session, reason);
                return true;
            }
        }
        #endregion

        #region Connections and requests
        void Accept()
        {
            try
            {
                while (true)
                {
                    var s = new Session { Link = new Link(listener.AcceptTcpClient()) };
                    lock (gate) sessions.Add(s);
                    s.Link.Start(m =>
                    {
                        try { Handle(s, m); }
                        catch (Exception e) { Warn("request " + m.GetUtfString("r") + " failed: " + e); }
                        s.Link.Send(Link.Message("ack", ""));
                    }, () => Disconnect(s));
                }
            }
            catch (SocketException) { }   // stopped (Reset)
            catch (ObjectDisposedException) { }
        }

        internal void Disconnect(Session s)
        {
            lock (gate)
            {
                if (s.User != null) LogOut(s.User);
                sessions.Remove(s);
            }
        }

        /// <summary>The server ends a connection: the client gets CONNECTION_LOST with this reason, the others USER_EXIT_ROOM.</summary>
        void Drop(Session s, string reason)
        {
            Post(s, Evt(SFSEvent.CONNECTION_LOST, "reason", reason));
            Disconnect(s);
            s.Link.Close();
        }

        /// <summary>A request from a client, as data: "r" its kind (the request class's name, or the wire's own "hello",
        /// "sync", "bye"), "last" the id of the client's last joined room (the target of requests that name no room), then
        /// the request's fields by name, rooms by id.</summary>
        internal void Handle(Session s, ISFSObject req)
        {
            lock (gate)
            {
                if (!sessions.Contains(s)) return;
                string kind = req.GetUtfString("r");
                int lastJoinedRoom = req.GetInt("last");
                switch (kind)
                {
                    case "sync":
                        if (s.User != null) Synced(s.User);
                        return;
                    case "hello":
                        s.Zone = req.GetUtfString("zone");
                        s.BattleServer = req.GetBool("battle");
                        if (req.GetUtfString("replies") != null) ReplyFile.Load(s.Replies, req.GetUtfString("replies"));
                        if (Accepting) Post(s, Evt(SFSEvent.CONNECTION, "success", true));
                        else
                        {
                            Post(s, Evt(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection refused"));
                            Disconnect(s);
                            s.Link.Close();
                        }
                        return;
                    case "bye":
                        Disconnect(s);
                        return;
                    case "PrepareRoom":
                        string name = req.GetUtfString("name");
                        if (RoomByName(name) == null) CreateRoom(name, req.GetUtfString("groupId"), true, 20, 0, req.GetUtfString("password"));
                        SRoom prepared = RoomByName(name);
                        // A room this server started has had its battle server launched, with its variables set.
                        if (prepared.Secret != null) return;
                        SetRoomVars(prepared, Pairs(req.GetSFSObject("variables")));
                        prepared.SeatsOnJoin = true;
                        return;
                    case "LoginRequest":
                        Login(s, req);
                        return;
                }
                SUser u = s.User;
                if (u == null)
                {
                    Warn(kind + " before login ignored");
                    return;
                }
                switch (kind)
                {
                    case "LogoutRequest":
                        Logout(u);
                        break;
                    case "ExtensionRequest":
                        Extension(u, req);
                        break;
                    case "JoinRoomRequest":
                        JoinRequest(u, req);
                        break;
                    case "LeaveRoomRequest":
                        SRoom left = Target(u, req.GetInt("room"), lastJoinedRoom);
                        if (left != null) Leave(u, left);
                        break;
                    case "PublicMessageRequest":
                        PublicMessage(u, req, lastJoinedRoom);
                        break;
                    case "PrivateMessageRequest":
                        PrivateMessage(u, req);
                        break;
                    case "SetRoomVariablesRequest":
                        SRoom r = Target(u, req.GetInt("room"), lastJoinedRoom);
                        if (r != null) SetRoomVars(r, Pairs(req.GetSFSObject("roomVariables")));
                        break;
                    case "SetUserVariablesRequest":
                        SetUserVars(u, Pairs(req.GetSFSObject("userVariables")));
                        break;
                    case "SubscribeRoomGroupRequest":
                        string group = req.GetUtfString("groupId");
                        var infos = new SFSArray();
                        foreach (SRoom g in rooms.Where(x => x.GroupId == group && !x.IsHidden)) infos.AddSFSObject(Info(g, false));
                        Post(u, Evt(SFSEvent.ROOM_GROUP_SUBSCRIBE, "groupId", group, "newRooms", infos));
                        break;
                    case "UnsubscribeRoomGroupRequest":
                        Post(u, Evt(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, "groupId", req.GetUtfString("groupId")));
                        break;
                    case "PingPongRequest":
                        Post(u, Evt(SFSEvent.PING_PONG, "lagValue", 0));
                        break;
                    case "InviteUsersRequest":
                        InviteUsers(u, req);
                        break;
                    case "InvitationReplyRequest":
                        ReplyToInvitation(u, req);
                        break;
                    case "InitBuddyListRequest":
                    case "AddBuddyRequest":
                    case "GoOnlineRequest":
                        BuddyRequest(u, kind, req);
                        break;
                    default:
                        Warn(kind + " not handled");
                        break;
                }
            }
        }

        void Login(Session s, ISFSObject req)
        {
            string error = null;
            string name = string.IsNullOrEmpty(req.GetUtfString("userName")) ? "Guest#" + (lastUserId + 1) : req.GetUtfString("userName");
            if (s.User != null) error = "Already logged in";
            else if (UserByName(name) != null) error = "User name '" + name + "' is already logged in";
            if (error != null)
            {
                Post(s, Evt(SFSEvent.LOGIN_ERROR, "errorMessage", error));
                return;
            }
            var u = new SUser { Id = ++lastUserId, Name = name, Password = req.GetUtfString("password"), Session = s };
            IDictionary<string, object> vars = LoginVariables == null ? null : LoginVariables(name);
            if (vars != null) foreach (KeyValuePair<string, object> v in vars) if (v.Value != null) u.Vars[v.Key] = v.Value;
            foreach (string key in s.Replies.UserVariables.GetKeys()) u.Vars[key] = s.Replies.UserVariables.GetValue(key);
            s.User = u;
            if (!string.IsNullOrEmpty(req.GetUtfString("zoneName"))) s.Zone = req.GetUtfString("zoneName");
            users.Add(u);
            var roomList = new SFSArray();
            foreach (SRoom r in rooms.Where(r => !r.IsHidden)) roomList.AddSFSObject(Info(r, false));
            Post(s, Evt(SFSEvent.LOGIN, "user", Info(u), "zone", s.Zone, "rooms", roomList, "data", new SFSObject()));
        }

        void Logout(SUser u)
        {
            Session s = u.Session;
            LogOut(u);
            Post(s, Evt(SFSEvent.LOGOUT, "zoneName", s.Zone));
        }

        /// <summary>Takes the user out of every room (telling the others) and off the server.</summary>
        void LogOut(SUser u)
        {
            foreach (SRoom r in rooms.Where(r => r.Users.Contains(u)).ToList()) Leave(u, r, false);
            invites.RemoveAll(i => i.Inviter == u || i.Invitee == u);
            users.Remove(u);
            u.Session.User = null;
        }

        void Extension(SUser u, ISFSObject req)
        {
            ISFSObject p = req.GetSFSObject("parameters") ?? new SFSObject();
            int roomId = req.GetInt("room");
            string cmd = req.GetUtfString("extCmd");
            var record = new ReceivedRequest { UserName = u.Name, Command = cmd, Params = p, RoomId = roomId, RequestType = -1 };
            received.Add(record);
            if (cmd != COMMAND_SG)
            {
                Turns<ISFSObject> handedCommand;
                ISFSObject reply;
                if (u.Session.Replies.Commands.TryGetValue(cmd, out handedCommand) || shared.Commands.TryGetValue(cmd, out handedCommand))
                    reply = handedCommand.Take();
                else if (CustomRoom(u, cmd, p)) return;
                else
                {
                    reply = new SFSObject();
                    reply.PutInt("code", cmd == "quickPlay" ? 0 : ErrorCode);
                }
                SendExtension(u, cmd, reply, roomId);
                if (cmd == "quickPlay" && reply.GetInt("code") == 0) QuickPlay(u, p);
                return;
            }
            string requestId;
            try
            {
                ISFSArray header = p.GetSFSArray("$H");
                record.IsMessage = !header.GetBool(0);
                record.RequestType = header.GetInt(1);
                record.Body = p.GetSFSArray("$D");
                requestId = record.IsMessage ? null : header.GetUtfString(2);
            }
            catch (Exception e)
            {
                Warn("$SG request with a bad header ignored: " + e.Message);
                return;
            }
            if (record.IsMessage)
            {
                Report(u, record);
                return;
            }
            SgReply handed = FindReply(u, record.RequestType);
            var replyHeader = new SFSArray();
            replyHeader.AddBool(true);
            replyHeader.AddInt(handed == null ? ErrorCode : handed.ErrorCode);
            replyHeader.AddUtfString(requestId);
            replyHeader.AddInt(record.RequestType);
            SendExtension(u, COMMAND_SG, SgParams(replyHeader, handed == null ? new SFSArray() : handed.Body), roomId);
        }

        static ISFSObject SgParams(ISFSArray header, ISFSArray body)
        {
            var p = new SFSObject();
            p.PutSFSArray("$H", header);
            p.PutSFSArray("$D", body ?? new SFSArray());
            return p;
        }

        void SendExtension(SUser u, string cmd, ISFSObject parameters, int roomId)
        {
            Post(u, roomId < 0
                ? Evt(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters)
                : Evt(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters, "sourceRoom", roomId));
        }

        void JoinRequest(SUser u, ISFSObject req)
        {
            object id = req.GetValue("id");
            SRoom r = id is int ? rooms.Find(x => x.Id == (int)id) : RoomByName(id as string);
            if (Join(u, r, req.GetUtfString("pass"), req.GetBool("asSpectator"), req.ContainsKey("roomIdToLeave") ? req.GetInt("roomIdToLeave") : (int?)null, true)
                && r.SeatsOnJoin && r.PlayerIds[u] > 0) SitDown(u, r, null);
        }

        bool Join(SUser u, SRoom r, string pass, bool asSpectator, int? leaveId, bool checkPassword)
        {
            string error = null;
            int playerId = 0;
            if (r == null) error = "The requested room does not exist";
            else if (r.Users.Contains(u)) error = "User is already joined in room " + r.Name;
            else if (checkPassword && r.Password != null && pass != r.Password) error = "Wrong password for room " + r.Name;
            else if (!r.IsGame)
            {
                if (r.Users.Count >= r.MaxUsers) error = "Room " + r.Name + " is full";
            }
            else if (u.Session.BattleServer) playerId = -1;   // a battle server watches its match
            else if (asSpectator)
            {
                if (r.Spectators >= r.MaxSpectators) error = "No spectator slot free in room " + r.Name;
                else playerId = -1;
            }
            else if (r.Players >= r.MaxUsers) error = "Room " + r.Name + " is full";
            else
            {
                playerId = 1;
                while (r.PlayerIds.ContainsValue(playerId)) playerId++;
            }
            if (error != null)
            {
                Post(u, Evt(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", error));
                return false;
            }
            SRoom old = leaveId.HasValue ? rooms.Find(x => x.Id == leaveId.Value && x.Users.Contains(u)) : null;
            if (old != null) Leave(u, old);

            foreach (SUser other in r.Users) Post(other, Evt(SFSEvent.USER_ENTER_ROOM, "user", Info(u), "room", r.Id, "playerId", playerId));
            r.Users.Add(u);
            r.PlayerIds[u] = playerId;
            Post(u, Evt(SFSEvent.ROOM_JOIN, "room", Info(r, true)));
            CountChanged(r);
            if (r.Secret != null && u.Password == r.Secret) r.BattleServer = u;
            return true;
        }

        void Leave(SUser u, SRoom r, bool tellLeaver = true)
        {
            foreach (SUser other in r.Users)
            {
                if (other == u && !tellLeaver) continue;
                Post(other, Evt(SFSEvent.USER_EXIT_ROOM, "user", Info(u), "room", r.Id));
            }
            r.Users.Remove(u);
            r.PlayerIds.Remove(u);
            CountChanged(r);
            Unseat(u, r);
        }

        /// <summary>Users not in the room learn its new counts (USER_COUNT_CHANGE).</summary>
        void CountChanged(SRoom r)
        {
            if (r.IsHidden) return;
            int uCount = r.IsGame ? r.Players : r.Users.Count, sCount = r.Spectators;
            foreach (SUser other in users.Where(x => !r.Users.Contains(x)))
                Post(other, Evt(SFSEvent.USER_COUNT_CHANGE, "room", r.Id, "uCount", uCount, "sCount", sCount));
        }

        void PublicMessage(SUser u, ISFSObject req, int lastJoinedRoom)
        {
            SRoom r = Target(u, req.GetInt("targetRoom"), lastJoinedRoom);
            if (r == null) return;
            foreach (SUser other in r.Users)
                Post(other, Evt(SFSEvent.PUBLIC_MESSAGE, "room", r.Id, "sender", Info(u), "message", req.GetUtfString("message"), "data", req.GetSFSObject("parameters")));
        }

        void PrivateMessage(SUser u, ISFSObject req)
        {
            SUser to = users.Find(x => x.Id == req.GetInt("recipientId"));
            if (to == null)
            {
                Warn("private message to unknown user id " + req.GetInt("recipientId") + " dropped");
                return;
            }
            foreach (SUser x in to == u ? new[] { u } : new[] { to, u })
                Post(x, Evt(SFSEvent.PRIVATE_MESSAGE, "sender", Info(u), "message", req.GetUtfString("message"), "data", req.GetSFSObject("parameters")));
        }

        void SetRoomVars(SRoom r, List<KeyValuePair<string, object>> changed)
        {
            foreach (KeyValuePair<string, object> v in changed)
            {
                BaseVariable.TypeOf(v.Value);
                if (v.Value == null) r.Vars.Remove(v.Key);
                else r.Vars[v.Key] = SFSValueCopy(v.Value);
            }
            foreach (SUser other in r.Users) Post(other, Evt(SFSEvent.ROOM_VARIABLES_UPDATE, "room", r.Id, "changedVars", Vars(changed)));
        }

        void SetUserVars(SUser u, List<KeyValuePair<string, object>> changed)
        {
            foreach (KeyValuePair<string, object> v in changed)
            {
                BaseVariable.TypeOf(v.Value);
                if (v.Value == null) u.Vars.Remove(v.Key);
                else u.Vars[v.Key] = SFSValueCopy(v.Value);
            }
            foreach (SUser other in users.Where(x => x == u || rooms.Any(r => r.Users.Contains(u) && r.Users.Contains(x))))
                Post(other, Evt(SFSEvent.USER_VARIABLES_UPDATE, "user", Info(u), "changedVars", Vars(changed)));
        }

        void InviteUsers(SUser u, ISFSObject req)
        {
            foreach (int id in req.GetIntArray("invitedUsers"))
            {
                SUser to = users.Find(x => x.Id == id);
                if (to == null || to == u) continue;
                var inv = new Invite { Id = ++lastInviteId, Inviter = u, Invitee = to };
                invites.Add(inv);
                Post(to, Evt(SFSEvent.INVITATION, "inviter", Info(u), "secondsForAnswer", req.GetInt("secondsForAnswer"),
                    "params", req.GetSFSObject("parameters"), "id", inv.Id));
            }
        }

        void ReplyToInvitation(SUser u, ISFSObject req)
        {
            Invite inv = invites.Find(i => i.Id == req.GetInt("invitation") && i.Invitee == u);
            if (inv == null)
            {
                Post(u, Evt(SFSEvent.INVITATION_REPLY_ERROR, "errorMessage", "The invitation does not exist or has expired"));
                return;
            }
            invites.Remove(inv);
            if (!users.Contains(inv.Inviter)) return;
            Post(inv.Inviter, Evt(SFSEvent.INVITATION_REPLY, "invitee", Info(u), "reply", req.GetInt("reply"), "data", req.GetSFSObject("parameters")));
        }
        #endregion

        #region Helpers
        SUser UserByName(string name)
        {
            return users.Find(u => u.Name == name);
        }

        SRoom RoomByName(string name)
        {
            return rooms.Find(r => r.Name == name);
        }

        /// <summary>The room a request names (by id), else the client's last joined room; the user must be in it.</summary>
        SRoom Target(SUser u, int named, int lastJoined)
        {
            int target = named > 0 ? named : lastJoined;
            SRoom r = rooms.Find(x => x.Id == target);
            if (r == null || !r.Users.Contains(u))
            {
                Warn("user " + u.Name + " is not in room " + (r == null ? "(none)" : r.Name) + ", request ignored");
                return null;
            }
            return r;
        }

        static object SFSValueCopy(object v)
        {
            return Sfs2X.Entities.Data.SFSValue.Copy(v);
        }

        static List<KeyValuePair<string, object>> Pairs(ISFSObject vars)
        {
            return vars.GetKeys().Select(k => new KeyValuePair<string, object>(k, vars.GetValue(k))).ToList();
        }

        static SFSObject Vars(IEnumerable<KeyValuePair<string, object>> vars)
        {
            var o = new SFSObject();
            foreach (KeyValuePair<string, object> v in vars) o.PutValue(v.Key, v.Value);
            return o;
        }

        /// <summary>What the server sends of a user: id, name and variables.</summary>
        static SFSObject Info(SUser u)
        {
            return Data("id", u.Id, "name", u.Name, "vars", Vars(u.Vars));
        }

        /// <summary>What the server sends of a room; the members (each user and player id) only to a user joining it.</summary>
        static SFSObject Info(SRoom r, bool withMembers)
        {
            SFSObject info = Data("id", r.Id, "name", r.Name, "groupId", r.GroupId, "isGame", r.IsGame, "isHidden", r.IsHidden,
                "isPasswordProtected", r.Password != null, "maxUsers", r.MaxUsers, "maxSpectators", r.MaxSpectators,
                "userCount", r.IsGame ? r.Players : r.Users.Count, "specCount", r.Spectators, "vars", Vars(r.Vars));
            if (!withMembers) return info;
            var members = new SFSArray();
            foreach (SUser m in r.Users) members.AddSFSObject(Data("user", Info(m), "playerId", r.PlayerIds[m]));
            info.PutSFSArray("members", members);
            return info;
        }

        static SFSObject Data(params object[] keysAndValues)
        {
            var o = new SFSObject();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2) o.PutValue((string)keysAndValues[i], keysAndValues[i + 1]);
            return o;
        }

        /// <summary>An event as the wire carries it: "e" its type, and its values by the keys of the event's Params (a
        /// room or a user as its id or what the server sends of it).</summary>
        static SFSObject Evt(string type, params object[] keysAndValues)
        {
            SFSObject e = Data(keysAndValues);
            e.PutUtfString("e", type);
            return e;
        }

        static void Post(SUser u, ISFSObject evt)
        {
            Post(u.Session, evt);
        }

        static void Post(Session s, ISFSObject evt)
        {
            s.Link.Send(evt);
        }

        static void Warn(string message)
        {
            Console.Error.WriteLine("[GameServer] " + message);
        }
        #endregion
    }
}
