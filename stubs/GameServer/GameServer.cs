// A plain stand-in game server, NOT the real SmartFox server or its zone extension: it lives in this
// process and the Sfs2X stand-in's connections reach it. It accepts any connection and any login (the
// user's name is the login name), holds rooms ("The Lobby" in group "lobby" from the start), joins and
// leaves, relays public and private messages, room and user variable changes and invitations, and
// answers every extension request: with the reply handed to it for that request (by a test, or from a
// reply file, see ReplyFile.cs), else with an error reply, so no request hangs. It runs no game rules
// (matchmaking, prices, rewards): a test or the reply file plays that part through the methods below.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Requests.Game;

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

    public sealed class GameServer
    {
        public const string COMMAND_SG = "$SG";
        public const string LOBBY_NAME = "The Lobby";
        public const string LOBBY_GROUP = "lobby";

        static GameServer instance;
        static readonly object instanceGate = new object();

        /// <summary>The server of this process (made on first use).</summary>
        public static GameServer Instance
        {
            get { lock (instanceGate) return instance ?? (instance = new GameServer()); }
        }

        /// <summary>Starts over with a new server (no users, only The Lobby, no replies); the connections to the old
        /// one are dropped (CONNECTION_LOST with reason "reset").</summary>
        public static GameServer Reset()
        {
            GameServer old;
            lock (instanceGate)
            {
                old = instance;
                instance = new GameServer();
            }
            if (old != null)
            {
                lock (old.gate)
                {
                    foreach (Session s in old.sessions.ToList())
                    {
                        s.Client.ConnectionLost("reset");
                        old.Disconnect(s);
                    }
                }
            }
            return Instance;
        }

        #region State
        internal sealed class Session
        {
            public GameServer Server;
            public SmartFox Client;
            public SUser User;
            public string Zone;
        }

        internal sealed class SUser
        {
            public int Id;
            public string Name;
            public Session Session;
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();
        }

        internal sealed class SRoom
        {
            public int Id, MaxUsers, MaxSpectators;
            public string Name, GroupId, Password;
            public bool IsGame, IsHidden;
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();
            public readonly List<SUser> Users = new List<SUser>();
            public readonly Dictionary<SUser, int> PlayerIds = new Dictionary<SUser, int>();

            public int Players { get { return PlayerIds.Values.Count(p => p > 0); } }
            public int Spectators { get { return PlayerIds.Values.Count(p => p < 0); } }
        }

        sealed class SgReply
        {
            public int ErrorCode;
            public ISFSArray Body;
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
        readonly Dictionary<int, SgReply> sgReplies = new Dictionary<int, SgReply>();
        readonly Dictionary<string, SgReply> sgRepliesByName = new Dictionary<string, SgReply>();
        readonly Dictionary<string, ISFSObject> commandReplies = new Dictionary<string, ISFSObject>();
        int lastUserId, lastRoomId, lastInviteId;

        GameServer()
        {
            Accepting = true;
            ErrorCode = -1;
            LoginVariables = name => new Dictionary<string, object> { { "NICK_NAME", name } };
            CreateRoom(LOBBY_NAME, LOBBY_GROUP, false, 10000);
        }
        #endregion

        #region Settings and what tests read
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
            lock (gate) sgReplies[requestType] = new SgReply { ErrorCode = errorCode, Body = body ?? new SFSArray() };
        }

        /// <summary>As SetReply(int, ...), the type given as its number in text or as its name (resolved by RequestTypeResolver).</summary>
        public void SetReply(string requestType, ISFSArray body, int errorCode = 0)
        {
            int number;
            if (int.TryParse(requestType, out number)) SetReply(number, body, errorCode);
            else lock (gate) sgRepliesByName[requestType] = new SgReply { ErrorCode = errorCode, Body = body ?? new SFSArray() };
        }

        /// <summary>Hands the reply to every request of this named command: an EXTENSION_RESPONSE with the same cmd and these params (give them their "code").</summary>
        public void SetReply(string command, ISFSObject parameters)
        {
            lock (gate) commandReplies[command] = parameters ?? new SFSObject();
        }

        public void ClearReplies()
        {
            lock (gate)
            {
                sgReplies.Clear();
                sgRepliesByName.Clear();
                commandReplies.Clear();
            }
        }

        /// <summary>Reads replies (and login user variables) from a reply file; see ReplyFile.cs for the format.</summary>
        public void LoadReplyFile(string path)
        {
            ReplyFile.Load(this, System.IO.File.ReadAllText(path));
        }

        public void LoadReplies(string json)
        {
            ReplyFile.Load(this, json);
        }

        SgReply FindReply(int type)
        {
            SgReply reply;
            if (sgReplies.TryGetValue(type, out reply)) return reply;
            if (RequestTypeResolver == null) return null;
            foreach (KeyValuePair<string, SgReply> named in sgRepliesByName)
            {
                try
                {
                    if (RequestTypeResolver(named.Key) == type) return named.Value;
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
                    foreach (SUser u in users)
                    {
                        RoomInfo info = Info(r, false);
                        Post(u, c => SmartFox.Evt(SFSEvent.ROOM_ADD, "room", c.ApplyRoom(info)));
                    }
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
                Session s = u.Session;
                s.Client.ConnectionLost(reason);
                Disconnect(s);
                return true;
            }
        }
        #endregion

        #region Connections and requests
        internal Session Connect(SmartFox client)
        {
            lock (gate)
            {
                if (!Accepting) return null;
                var s = new Session { Server = this, Client = client };
                sessions.Add(s);
                return s;
            }
        }

        internal void Disconnect(Session s)
        {
            lock (gate)
            {
                if (s.User != null) LogOut(s.User);
                sessions.Remove(s);
            }
        }

        /// <summary>A request from a client; lastJoinedRoom is the client's own, the target of requests that name no room.</summary>
        internal void Handle(Session s, IRequest request, Room lastJoinedRoom)
        {
            lock (gate)
            {
                if (!sessions.Contains(s)) return;
                var login = request as LoginRequest;
                if (login != null)
                {
                    Login(s, login);
                    return;
                }
                SUser u = s.User;
                if (u == null)
                {
                    Warn(request.GetType().Name + " before login ignored");
                    return;
                }
                if (request is LogoutRequest) Logout(u);
                else if (request is ExtensionRequest) Extension(u, (ExtensionRequest)request);
                else if (request is JoinRoomRequest) JoinRequest(u, (JoinRoomRequest)request);
                else if (request is LeaveRoomRequest)
                {
                    SRoom r = Target(u, ((LeaveRoomRequest)request).room, lastJoinedRoom);
                    if (r != null) Leave(u, r);
                }
                else if (request is PublicMessageRequest) PublicMessage(u, (PublicMessageRequest)request, lastJoinedRoom);
                else if (request is PrivateMessageRequest) PrivateMessage(u, (PrivateMessageRequest)request);
                else if (request is SetRoomVariablesRequest)
                {
                    var req = (SetRoomVariablesRequest)request;
                    SRoom r = Target(u, req.room, lastJoinedRoom);
                    if (r != null) SetRoomVars(r, req.roomVariables.Select(v => new KeyValuePair<string, object>(v.Name, v.Value)).ToList());
                }
                else if (request is SetUserVariablesRequest)
                    SetUserVars(u, ((SetUserVariablesRequest)request).userVariables.Select(v => new KeyValuePair<string, object>(v.Name, v.Value)).ToList());
                else if (request is SubscribeRoomGroupRequest)
                {
                    string group = ((SubscribeRoomGroupRequest)request).groupId;
                    List<RoomInfo> infos = rooms.Where(r => r.GroupId == group && !r.IsHidden).Select(r => Info(r, false)).ToList();
                    Post(u, c => SmartFox.Evt(SFSEvent.ROOM_GROUP_SUBSCRIBE, "groupId", group, "newRooms", infos.Select(c.ApplyRoom).ToList()));
                }
                else if (request is UnsubscribeRoomGroupRequest)
                {
                    string group = ((UnsubscribeRoomGroupRequest)request).groupId;
                    Post(u, c =>
                    {
                        c.ApplyUnsubscribe(group);
                        return SmartFox.Evt(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, "groupId", group);
                    });
                }
                else if (request is PingPongRequest) Post(u, c => SmartFox.Evt(SFSEvent.PING_PONG, "lagValue", 0));
                else if (request is InviteUsersRequest) InviteUsers(u, (InviteUsersRequest)request);
                else if (request is InvitationReplyRequest) ReplyToInvitation(u, (InvitationReplyRequest)request);
                else if (request is AddBuddyRequest || request is GoOnlineRequest)
                    Post(u, c => SmartFox.Evt(SFSBuddyEvent.BUDDY_ERROR, "errorMessage", "The buddy list is not initialized"));
                else Warn(request.GetType().Name + " not handled");
            }
        }

        void Login(Session s, LoginRequest req)
        {
            string error = null;
            string name = string.IsNullOrEmpty(req.userName) ? "Guest#" + (lastUserId + 1) : req.userName;
            if (s.User != null) error = "Already logged in";
            else if (UserByName(name) != null) error = "User name '" + name + "' is already logged in";
            if (error != null)
            {
                Post(s, c => SmartFox.Evt(SFSEvent.LOGIN_ERROR, "errorMessage", error));
                return;
            }
            var u = new SUser { Id = ++lastUserId, Name = name, Session = s };
            IDictionary<string, object> vars = LoginVariables == null ? null : LoginVariables(name);
            if (vars != null) foreach (KeyValuePair<string, object> v in vars) if (v.Value != null) u.Vars[v.Key] = v.Value;
            s.User = u;
            s.Zone = string.IsNullOrEmpty(req.zoneName) ? s.Client.Config.Zone : req.zoneName;
            users.Add(u);
            UserInfo me = Info(u);
            string zone = s.Zone;
            List<RoomInfo> roomList = rooms.Where(r => !r.IsHidden).Select(r => Info(r, false)).ToList();
            Post(s, c =>
            {
                c.ApplyLogin(me, zone, roomList);
                return SmartFox.Evt(SFSEvent.LOGIN, "user", c.MySelf, "zone", zone, "data", new SFSObject());
            });
        }

        void Logout(SUser u)
        {
            Session s = u.Session;
            string zone = s.Zone;
            LogOut(u);
            Post(s, c =>
            {
                c.ResetState();
                return SmartFox.Evt(SFSEvent.LOGOUT, "zoneName", zone);
            });
        }

        /// <summary>Takes the user out of every room (telling the others) and off the server.</summary>
        void LogOut(SUser u)
        {
            foreach (SRoom r in rooms.Where(r => r.Users.Contains(u)).ToList()) Leave(u, r, false);
            invites.RemoveAll(i => i.Inviter == u || i.Invitee == u);
            users.Remove(u);
            u.Session.User = null;
        }

        void Extension(SUser u, ExtensionRequest req)
        {
            ISFSObject p = (ISFSObject)SFSValueCopy(req.parameters) ?? new SFSObject();
            int roomId = req.room == null ? -1 : req.room.Id;
            var record = new ReceivedRequest { UserName = u.Name, Command = req.extCmd, Params = p, RoomId = roomId, RequestType = -1 };
            received.Add(record);
            if (req.extCmd != COMMAND_SG)
            {
                ISFSObject reply;
                if (!commandReplies.TryGetValue(req.extCmd, out reply))
                {
                    reply = new SFSObject();
                    reply.PutInt("code", ErrorCode);
                }
                SendExtension(u, req.extCmd, reply, roomId);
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
            if (record.IsMessage) return;
            SgReply handed = FindReply(record.RequestType);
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
            var copy = (SFSObject)SFSValueCopy(parameters);
            Post(u, c => roomId < 0
                ? SmartFox.Evt(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", copy)
                : SmartFox.Evt(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", copy, "sourceRoom", roomId));
        }

        void JoinRequest(SUser u, JoinRoomRequest req)
        {
            SRoom r = req.id is int ? rooms.Find(x => x.Id == (int)req.id) : RoomByName(req.id as string);
            Join(u, r, req.pass, req.asSpectator, req.roomIdToLeave, true);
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
                Post(u, c => SmartFox.Evt(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", error));
                return false;
            }
            SRoom old = leaveId.HasValue ? rooms.Find(x => x.Id == leaveId.Value && x.Users.Contains(u)) : null;
            if (old != null) Leave(u, old);

            foreach (SUser other in r.Users)
            {
                UserInfo ui = Info(u);
                int roomId = r.Id, pid = playerId;
                Post(other, c =>
                {
                    Room room = c.GetRoomById(roomId);
                    if (room == null) return null;
                    User user = c.ApplyUser(ui);
                    room.AddUser(user, pid);
                    return SmartFox.Evt(SFSEvent.USER_ENTER_ROOM, "user", user, "room", room);
                });
            }
            r.Users.Add(u);
            r.PlayerIds[u] = playerId;
            RoomInfo info = Info(r, true);
            Post(u, c =>
            {
                Room room = c.ApplyRoom(info);
                c.ApplyJoin(room);
                return SmartFox.Evt(SFSEvent.ROOM_JOIN, "room", room);
            });
            CountChanged(r);
            return true;
        }

        void Leave(SUser u, SRoom r, bool tellLeaver = true)
        {
            UserInfo ui = Info(u);
            int roomId = r.Id;
            foreach (SUser other in r.Users)
            {
                if (other == u && !tellLeaver) continue;
                Post(other, c =>
                {
                    Room room = c.GetRoomById(roomId);
                    if (room == null) return null;
                    User user = c.UserManager.GetUserById(ui.Id) ?? c.ApplyUser(ui);
                    c.ApplyExit(user, room);
                    return SmartFox.Evt(SFSEvent.USER_EXIT_ROOM, "user", user, "room", room);
                });
            }
            r.Users.Remove(u);
            r.PlayerIds.Remove(u);
            CountChanged(r);
        }

        /// <summary>Users not in the room learn its new counts (USER_COUNT_CHANGE).</summary>
        void CountChanged(SRoom r)
        {
            if (r.IsHidden) return;
            int roomId = r.Id, uCount = r.IsGame ? r.Players : r.Users.Count, sCount = r.Spectators;
            foreach (SUser other in users.Where(x => !r.Users.Contains(x)))
            {
                Post(other, c =>
                {
                    Room room = c.GetRoomById(roomId);
                    if (room == null) return null;
                    room.userCount = uCount;
                    room.specCount = sCount;
                    return SmartFox.Evt(SFSEvent.USER_COUNT_CHANGE, "room", room, "uCount", uCount, "sCount", sCount);
                });
            }
        }

        void PublicMessage(SUser u, PublicMessageRequest req, Room lastJoinedRoom)
        {
            SRoom r = Target(u, req.targetRoom, lastJoinedRoom);
            if (r == null) return;
            UserInfo sender = Info(u);
            foreach (SUser other in r.Users)
            {
                var data = (ISFSObject)SFSValueCopy(req.parameters);
                int roomId = r.Id;
                string message = req.message;
                Post(other, c => SmartFox.Evt(SFSEvent.PUBLIC_MESSAGE, "room", c.GetRoomById(roomId), "sender", c.ApplyUser(sender), "message", message, "data", data));
            }
        }

        void PrivateMessage(SUser u, PrivateMessageRequest req)
        {
            SUser to = users.Find(x => x.Id == req.recipientId);
            if (to == null)
            {
                Warn("private message to unknown user id " + req.recipientId + " dropped");
                return;
            }
            UserInfo sender = Info(u);
            foreach (SUser x in to == u ? new[] { u } : new[] { to, u })
            {
                var data = (ISFSObject)SFSValueCopy(req.parameters);
                string message = req.message;
                Post(x, c => SmartFox.Evt(SFSEvent.PRIVATE_MESSAGE, "sender", c.ApplyUser(sender), "message", message, "data", data));
            }
        }

        void SetRoomVars(SRoom r, List<KeyValuePair<string, object>> changed)
        {
            foreach (KeyValuePair<string, object> v in changed)
            {
                BaseVariable.TypeOf(v.Value);
                if (v.Value == null) r.Vars.Remove(v.Key);
                else r.Vars[v.Key] = SFSValueCopy(v.Value);
            }
            int roomId = r.Id;
            foreach (SUser other in r.Users)
            {
                List<KeyValuePair<string, object>> copy = changed.Select(v => new KeyValuePair<string, object>(v.Key, SFSValueCopy(v.Value))).ToList();
                Post(other, c =>
                {
                    Room room = c.GetRoomById(roomId);
                    if (room == null) return null;
                    c.ApplyRoomVariables(room, copy);
                    return SmartFox.Evt(SFSEvent.ROOM_VARIABLES_UPDATE, "room", room, "changedVars", SmartFox.Names(copy));
                });
            }
        }

        void SetUserVars(SUser u, List<KeyValuePair<string, object>> changed)
        {
            foreach (KeyValuePair<string, object> v in changed)
            {
                BaseVariable.TypeOf(v.Value);
                if (v.Value == null) u.Vars.Remove(v.Key);
                else u.Vars[v.Key] = SFSValueCopy(v.Value);
            }
            var names = new System.Collections.ArrayList(changed.Select(v => v.Key).ToList());
            foreach (SUser other in users.Where(x => x == u || rooms.Any(r => r.Users.Contains(u) && r.Users.Contains(x))))
            {
                UserInfo ui = Info(u);
                Post(other, c => SmartFox.Evt(SFSEvent.USER_VARIABLES_UPDATE, "user", c.ApplyUser(ui), "changedVars", names.Clone()));
            }
        }

        void InviteUsers(SUser u, InviteUsersRequest req)
        {
            foreach (object o in req.invitedUsers)
            {
                var invited = o as User;
                SUser to = invited == null ? null : users.Find(x => x.Id == invited.Id);
                if (to == null || to == u) continue;
                var inv = new Invite { Id = ++lastInviteId, Inviter = u, Invitee = to };
                invites.Add(inv);
                UserInfo inviter = Info(u);
                var p = (ISFSObject)SFSValueCopy(req.parameters);
                int seconds = req.secondsForAnswer;
                Post(to, c => SmartFox.Evt(SFSEvent.INVITATION, "invitation",
                    new SFSInvitation(c.ApplyUser(inviter), c.MySelf, seconds, p) { Id = inv.Id }));
            }
        }

        void ReplyToInvitation(SUser u, InvitationReplyRequest req)
        {
            Invite inv = req.invitation == null ? null : invites.Find(i => i.Id == req.invitation.Id && i.Invitee == u);
            if (inv == null)
            {
                Post(u, c => SmartFox.Evt(SFSEvent.INVITATION_REPLY_ERROR, "errorMessage", "The invitation does not exist or has expired"));
                return;
            }
            invites.Remove(inv);
            if (!users.Contains(inv.Inviter)) return;
            UserInfo invitee = Info(u);
            var data = (SFSObject)SFSValueCopy(req.parameters);
            InvitationReply reply = req.reply;
            Post(inv.Inviter, c => SmartFox.Evt(SFSEvent.INVITATION_REPLY, "invitee", c.ApplyUser(invitee), "reply", reply, "data", data));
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

        /// <summary>The room a request names, else the client's last joined room; the user must be in it.</summary>
        SRoom Target(SUser u, Room named, Room lastJoined)
        {
            Room target = named ?? lastJoined;
            SRoom r = target == null ? null : rooms.Find(x => x.Id == target.Id);
            if (r == null || !r.Users.Contains(u))
            {
                Warn("user " + u.Name + " is not in room " + (target == null ? "(none)" : target.Name) + ", request ignored");
                return null;
            }
            return r;
        }

        static object SFSValueCopy(object v)
        {
            return Sfs2X.Entities.Data.SFSValue.Copy(v);
        }

        static UserInfo Info(SUser u)
        {
            var info = new UserInfo { Id = u.Id, Name = u.Name };
            foreach (KeyValuePair<string, object> v in u.Vars) info.Vars.Add(new KeyValuePair<string, object>(v.Key, SFSValueCopy(v.Value)));
            return info;
        }

        static RoomInfo Info(SRoom r, bool withMembers)
        {
            var info = new RoomInfo
            {
                Id = r.Id, Name = r.Name, GroupId = r.GroupId, IsGame = r.IsGame, IsHidden = r.IsHidden,
                IsPasswordProtected = r.Password != null, MaxUsers = r.MaxUsers, MaxSpectators = r.MaxSpectators,
                UserCount = r.IsGame ? r.Players : r.Users.Count, SpectatorCount = r.Spectators
            };
            foreach (KeyValuePair<string, object> v in r.Vars) info.Vars.Add(new KeyValuePair<string, object>(v.Key, SFSValueCopy(v.Value)));
            if (withMembers) info.Members = r.Users.Select(m => new KeyValuePair<UserInfo, int>(Info(m), r.PlayerIds[m])).ToList();
            return info;
        }

        static void Post(SUser u, Func<SmartFox, BaseEvent> step)
        {
            Post(u.Session, step);
        }

        static void Post(Session s, Func<SmartFox, BaseEvent> step)
        {
            SmartFox client = s.Client;
            client.Enqueue(() => step(client));
        }

        static void Warn(string message)
        {
            Console.Error.WriteLine("[GameServer] " + message);
        }
        #endregion
    }
}
