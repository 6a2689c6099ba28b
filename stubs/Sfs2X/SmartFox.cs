// Stand-in for the SmartFox 2X client library's SmartFox class (plus ConfigData, SFSError, the socket
// engine and the namespaces the code imports). It is plain .NET: Connect reaches the stand-in game server
// (stubs/GameServer) at the host and port given, over a socket (GameServer/Link.cs), handing it this program's reply
// file; Send sends each request as data (its fields by name, a room by its id) and returns once the server has handled
// it; what the server sends back is queued and applied to this client's rooms and users, and raised to the listeners,
// only when ProcessEvents is called (as the real client does; it first asks the server for what it has sent so far).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Sfs2X.Bitswarm;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Managers;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;
using SmartFoxStandIn;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly Queue<Func<BaseEvent>> inbox = new Queue<Func<BaseEvent>>();
        readonly BitSwarmClient socket = new BitSwarmClient();
        readonly SFSRoomManager roomManager = new SFSRoomManager();
        readonly SFSUserManager userManager = new SFSUserManager();
        readonly SFSBuddyManager buddyManager = new SFSBuddyManager();
        Link link;

        public SmartFox() { ThreadSafeMode = true; }

        public SmartFox(bool debug) : this() { Debug = debug; }

        public bool Debug { get; set; }
        public bool ThreadSafeMode { get; set; }
        public bool UseBlueBox { get; set; }
        public ConfigData Config { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public string CurrentZone { get; private set; }
        public User MySelf { get; set; }
        public Room LastJoinedRoom { get; set; }
        public List<Room> JoinedRooms { get { return roomManager.GetJoinedRooms(); } }
        public IRoomManager RoomManager { get { return roomManager; } }
        public IUserManager UserManager { get { return userManager; } }
        public IBuddyManager BuddyManager { get { return buddyManager; } }

        public BitSwarmClient GetSocketEngine() { return socket; }

        public Room GetRoomById(int id) { return roomManager.GetRoomById(id); }
        public Room GetRoomByName(string name) { return roomManager.GetRoomByName(name); }
        public List<Room> GetRoomListFromGroup(string groupId) { return roomManager.GetRoomListFromGroup(groupId); }

        #region Listeners and events
        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            EventListenerDelegate d;
            listeners.TryGetValue(eventType, out d);
            listeners[eventType] = d + listener;
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            EventListenerDelegate d;
            if (listeners.TryGetValue(eventType, out d)) listeners[eventType] = d - listener;
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        /// <summary>
        /// Applies what the server sent since the last call and raises its events, in order. Events that the
        /// listeners cause are raised on a later call. A listener's exception does not stop the others; the
        /// first one is thrown again at the end.
        /// </summary>
        public void ProcessEvents()
        {
            Link l = link;
            if (l != null) l.Call(Link.Message("r", "sync"));
            Func<BaseEvent>[] steps;
            lock (inbox)
            {
                steps = inbox.ToArray();
                inbox.Clear();
            }
            List<Exception> errors = null;
            foreach (Func<BaseEvent> step in steps)
            {
                try
                {
                    BaseEvent evt = step();
                    EventListenerDelegate d;
                    if (evt == null || !listeners.TryGetValue(evt.Type, out d) || d == null) continue;
                    evt.Target = this;
                    foreach (EventListenerDelegate listener in d.GetInvocationList())
                    {
                        try { listener(evt); }
                        catch (Exception e) { (errors = errors ?? new List<Exception>()).Add(e); }
                    }
                }
                catch (Exception e) { (errors = errors ?? new List<Exception>()).Add(e); }
            }
            if (errors == null) return;
            if (errors.Count == 1) ExceptionDispatchInfo.Capture(errors[0]).Throw();
            throw new AggregateException("Errors while raising SmartFox events", errors);
        }

        internal void Enqueue(Func<BaseEvent> step)
        {
            lock (inbox) inbox.Enqueue(step);
        }

        internal static BaseEvent Evt(string type, params object[] keysAndValues)
        {
            var args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2) args[(string)keysAndValues[i]] = keysAndValues[i + 1];
            return Evt(type, args);
        }

        static BaseEvent Evt(string type, Dictionary<string, object> args)
        {
            return type.StartsWith("buddy", StringComparison.Ordinal) ? new SFSBuddyEvent(type, args) : (BaseEvent)new SFSEvent(type, args);
        }
        #endregion

        #region Connection
        public void Connect(string host, int port)
        {
            Connect(new ConfigData { Host = host, Port = port });
        }

        /// <summary>Reaches the stand-in game server at the host and port; CONNECTION is raised on ProcessEvents.</summary>
        public void Connect(ConfigData cfg)
        {
            if (IsConnected || IsConnecting)
            {
                Warn("already connected");
                return;
            }
            Config = cfg ?? new ConfigData();
            IsConnecting = true;
            Link l;
            try { l = new Link(new TcpClient(Config.Host, Config.Port)); }
            catch (SocketException)
            {
                Enqueue(() =>
                {
                    IsConnecting = false;
                    return Evt(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection refused");
                });
                return;
            }
            link = l;
            l.Start(m => Received(l, m), () => { if (link == l) ConnectionLost("unknown"); });
            SFSObject hello = Link.Message("r", "hello");
            hello.PutUtfString("zone", Config.Zone);
            hello.PutUtfString("replies", GameServer.ProgramReplies);
            hello.PutBool("battle", GameServer.ProgramBattleServer);
            l.Call(hello);
        }

        /// <summary>Closes the connection; CONNECTION_LOST with reason "manual" is raised on ProcessEvents.</summary>
        public void Disconnect()
        {
            Link l = link;
            if (l == null) return;
            lock (inbox) inbox.Clear();
            ConnectionLost("manual");
            l.Call(Link.Message("r", "bye"));
            l.Close();
        }

        /// <summary>The connection is gone (closed here or by the server).</summary>
        internal void ConnectionLost(string reason)
        {
            link = null;
            IsConnected = false;
            IsConnecting = false;
            Enqueue(() =>
            {
                ResetState();
                return Evt(SFSEvent.CONNECTION_LOST, "reason", reason);
            });
        }

        /// <summary>What the server sent (on the connection's thread): the end of the connection at once, the rest queued.</summary>
        void Received(Link l, ISFSObject message)
        {
            if (l != link) return;
            if (message.GetUtfString("e") == SFSEvent.CONNECTION && !message.GetBool("success")) link = null;   // refused
            if (message.GetUtfString("e") == SFSEvent.CONNECTION_LOST) ConnectionLost(message.GetUtfString("reason"));
            else Enqueue(() => Apply(message));
        }

        /// <summary>Sends the request to the stand-in server; dropped with a warning when not connected.</summary>
        public void Send(IRequest request)
        {
            Link l = link;
            if (!IsConnected || l == null)
            {
                Warn("not connected, " + (request == null ? "null request" : request.GetType().Name) + " dropped");
                return;
            }
            SFSObject data = Link.Message("r", request.GetType().Name);
            data.PutInt("last", LastJoinedRoom == null ? -1 : LastJoinedRoom.Id);
            foreach (FieldInfo f in request.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                object v = f.GetValue(request);
                if (f.FieldType == typeof(Room)) v = v == null ? -1 : ((Room)v).Id;
                else if (v is Invitation) v = ((Invitation)v).Id;
                else if (v is Enum) v = Convert.ToInt32(v);
                else if (v is IEnumerable<Variable>)
                {
                    var vars = new SFSObject();
                    foreach (Variable x in (IEnumerable<Variable>)v) vars.PutValue(x.Name, x.Value);
                    v = vars;
                }
                else if (v is List<object>) v = ((List<object>)v).OfType<User>().Select(u => u.Id).ToArray();
                if (v != null) data.PutValue(f.Name, v);
            }
            l.Call(data);
            // As the real client does, its own online state is set once the request is sent (the server tells the others).
            if (request is GoOnlineRequest) buddyManager.myOnlineState = ((GoOnlineRequest)request).online;
        }

        static void Warn(string message)
        {
            Console.Error.WriteLine("[Sfs2X] " + message);
        }
        #endregion

        #region What the server's messages change on this client
        /// <summary>Applies an event the server sent to this client's rooms and users, and makes the event the listeners get
        /// (null when it concerns a room this client does not know).</summary>
        BaseEvent Apply(ISFSObject message)
        {
            string type = message.GetUtfString("e");
            var args = new Dictionary<string, object>();
            foreach (string key in message.GetKeys()) if (key != "e") args[key] = message.GetValue(key);
            object v;
            if (type == SFSEvent.LOGIN)
            {
                ApplyLogin((ISFSObject)args["user"], (string)args["zone"], (ISFSArray)args["rooms"]);
                args["user"] = MySelf;
                args.Remove("rooms");
            }
            if (args.TryGetValue("room", out v))
            {
                Room room = v is ISFSObject ? ApplyRoom((ISFSObject)v) : GetRoomById((int)v);
                if (room == null) return null;
                args["room"] = room;
            }
            foreach (string key in new[] { "user", "sender", "inviter", "invitee" })
                if (args.TryGetValue(key, out v) && v is ISFSObject) args[key] = ApplyUser((ISFSObject)v);
            if (args.TryGetValue("buddy", out v)) args["buddy"] = ApplyBuddy((ISFSObject)v);
            ISFSObject changed = args.TryGetValue("changedVars", out v) ? (ISFSObject)v : null;
            if (changed != null) args["changedVars"] = new ArrayList(changed.GetKeys());
            switch (type)
            {
                case SFSEvent.CONNECTION:
                    IsConnecting = false;
                    IsConnected = (bool)args["success"];
                    break;
                case SFSEvent.LOGOUT:
                    ResetState();
                    break;
                case SFSEvent.ROOM_JOIN:
                    ApplyJoin((Room)args["room"]);
                    break;
                case SFSEvent.USER_ENTER_ROOM:
                    ((Room)args["room"]).AddUser((User)args["user"], (int)args["playerId"]);
                    break;
                case SFSEvent.USER_EXIT_ROOM:
                    ApplyExit((User)args["user"], (Room)args["room"]);
                    break;
                case SFSEvent.USER_COUNT_CHANGE:
                    ((Room)args["room"]).userCount = (int)args["uCount"];
                    ((Room)args["room"]).specCount = (int)args["sCount"];
                    break;
                case SFSEvent.ROOM_VARIABLES_UPDATE:
                    ApplyRoomVariables((Room)args["room"], changed);
                    break;
                case SFSEvent.ROOM_GROUP_SUBSCRIBE:
                    var rooms = (ISFSArray)args["newRooms"];
                    args["newRooms"] = Enumerable.Range(0, rooms.Size()).Select(i => ApplyRoom(rooms.GetSFSObject(i))).ToList();
                    break;
                case SFSEvent.ROOM_GROUP_UNSUBSCRIBE:
                    ApplyUnsubscribe((string)args["groupId"]);
                    break;
                case SFSEvent.INVITATION:
                    args["invitation"] = new SFSInvitation((User)args["inviter"], MySelf, (int)args["secondsForAnswer"], (ISFSObject)args["params"]) { Id = (int)args["id"] };
                    break;
                case SFSEvent.INVITATION_REPLY:
                    args["reply"] = (InvitationReply)(int)args["reply"];
                    break;
                case SFSBuddyEvent.BUDDY_LIST_INIT:
                    var list = (ISFSArray)args["buddyList"];
                    buddyManager.buddies.Clear();
                    args["buddyList"] = Enumerable.Range(0, list.Size()).Select(i => ApplyBuddy(list.GetSFSObject(i))).ToList();
                    buddyManager.myOnlineState = (bool)args["online"];
                    buddyManager.inited = true;
                    break;
            }
            return Evt(type, args);
        }

        internal void ResetState()
        {
            MySelf = null;
            LastJoinedRoom = null;
            CurrentZone = null;
            roomManager.rooms.Clear();
            roomManager.joined.Clear();
            userManager.users.Clear();
            buddyManager.inited = buddyManager.myOnlineState = false;
            buddyManager.buddies.Clear();
        }

        /// <summary>A user as the server sends it: id, name, vars.</summary>
        internal User ApplyUser(ISFSObject info)
        {
            User u = userManager.GetUserById(info.GetInt("id"));
            if (u == null)
            {
                u = new User(info.GetInt("id"), info.GetUtfString("name"));
                userManager.users.Add(u);
            }
            u.IsItMe = MySelf != null ? MySelf.Id == u.Id : u.IsItMe;
            u.vars.Clear();
            ISFSObject vars = info.GetSFSObject("vars");
            foreach (string key in vars.GetKeys()) u.vars[key] = new SFSUserVariable(key, vars.GetValue(key));
            return u;
        }

        /// <summary>A buddy as the server sends it: id, name, online; kept in the buddy list.</summary>
        internal Buddy ApplyBuddy(ISFSObject info)
        {
            Buddy b = buddyManager.GetBuddyByName(info.GetUtfString("name"));
            if (b == null)
            {
                b = new Buddy(info.GetInt("id"), info.GetUtfString("name"));
                buddyManager.buddies.Add(b);
            }
            b.IsOnline = info.GetBool("online");
            return b;
        }

        /// <summary>A room as the server sends it; "members" (user and playerId each) only for a room the client joins.</summary>
        internal Room ApplyRoom(ISFSObject info)
        {
            Room r = roomManager.GetRoomById(info.GetInt("id"));
            if (r == null)
            {
                r = new Room(info.GetInt("id"));
                roomManager.rooms.Add(r);
            }
            r.Name = info.GetUtfString("name");
            r.GroupId = info.GetUtfString("groupId");
            r.IsGame = info.GetBool("isGame");
            r.IsHidden = info.GetBool("isHidden");
            r.IsPasswordProtected = info.GetBool("isPasswordProtected");
            r.MaxUsers = info.GetInt("maxUsers");
            r.MaxSpectators = info.GetInt("maxSpectators");
            r.userCount = info.GetInt("userCount");
            r.specCount = info.GetInt("specCount");
            r.vars.Clear();
            ISFSObject vars = info.GetSFSObject("vars");
            foreach (string key in vars.GetKeys()) r.vars[key] = new SFSRoomVariable(key, vars.GetValue(key));
            ISFSArray members = info.GetSFSArray("members");
            if (members != null)
            {
                r.users.Clear();
                r.playerIds.Clear();
                for (int i = 0; i < members.Size(); i++)
                    r.AddUser(ApplyUser(members.GetSFSObject(i).GetSFSObject("user")), members.GetSFSObject(i).GetInt("playerId"));
            }
            return r;
        }

        internal void ApplyLogin(ISFSObject me, string zone, ISFSArray rooms)
        {
            ResetState();
            CurrentZone = zone;
            MySelf = ApplyUser(me);
            MySelf.IsItMe = true;
            for (int i = 0; i < rooms.Size(); i++) ApplyRoom(rooms.GetSFSObject(i));
        }

        internal void ApplyJoin(Room r)
        {
            r.IsJoined = true;
            roomManager.joined.Remove(r);
            roomManager.joined.Add(r);
            LastJoinedRoom = r;
        }

        /// <summary>A user left a room: this client's own leave ends its view of the room; users it no longer shares a room with are forgotten.</summary>
        internal void ApplyExit(User u, Room r)
        {
            r.RemoveUser(u);
            if (u.IsItMe)
            {
                RemoveJoinedRoom(r);
                foreach (User other in r.UserList) r.RemoveUser(other);
                foreach (User other in userManager.GetUserList()) Forget(other);
            }
            else Forget(u);
        }

        void Forget(User u)
        {
            if (u.IsItMe || roomManager.joined.Exists(j => j.ContainsUser(u))) return;
            userManager.users.Remove(u);
        }

        internal void ApplyRoomVariables(Room r, ISFSObject changed)
        {
            foreach (string key in changed.GetKeys())
            {
                if (changed.IsNull(key)) r.vars.Remove(key);
                else r.vars[key] = new SFSRoomVariable(key, changed.GetValue(key));
            }
        }

        internal void ApplyUnsubscribe(string groupId)
        {
            roomManager.rooms.RemoveAll(r => r.GroupId == groupId && !r.IsJoined);
        }

        /// <summary>Drops a room from the joined rooms (LastJoinedRoom falls back to the room joined before it).</summary>
        public void RemoveJoinedRoom(Room room)
        {
            if (room == null) return;
            room.IsJoined = false;
            roomManager.joined.Remove(room);
            if (LastJoinedRoom == room)
                LastJoinedRoom = roomManager.joined.Count > 0 ? roomManager.joined[roomManager.joined.Count - 1] : null;
        }
        #endregion
    }
}

namespace Sfs2X.Bitswarm
{
    /// <summary>The socket engine: the stand-in never reconnects by itself.</summary>
    public class BitSwarmClient
    {
        public bool IsReconnecting { get { return false; } }

        public void StopReconnection() { }
    }
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public ConfigData()
        {
            Host = "127.0.0.1";
            Port = 9933;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }
        public bool Debug { get; set; }
        public bool UseBlueBox { get; set; }
    }
}

namespace Sfs2X.Exceptions
{
    public class SFSError : Exception
    {
        public SFSError(string message) : base(message) { }
    }
}

namespace Sfs2X.Logging
{
    /// <summary>The library's log levels; the stand-in writes only its warnings, to standard error.</summary>
    public enum LogLevel { DEBUG = 100, INFO = 200, WARN = 300, ERROR = 400 }
}

namespace Sfs2X.Protocol.Serialization
{
    /// <summary>Marker of classes the real library serializes by reflection; the stand-in sends only SFS values.</summary>
    public interface SerializableSFSType { }
}
