// Stand-in for the SmartFox 2X client library's SmartFox class (plus ConfigData, SFSError, the socket
// engine and the namespaces the code imports). It is plain .NET: Connect reaches the stand-in game server
// of this process (stubs/GameServer) whatever the host; Send hands each request to that server; what the
// server sends back is queued and applied to this client's rooms and users, and raised to the listeners,
// only when ProcessEvents is called (as the real client does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Sfs2X.Bitswarm;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Managers;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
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
        GameServer.Session session;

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
            return type.StartsWith("buddy", StringComparison.Ordinal) ? new SFSBuddyEvent(type, args) : (BaseEvent)new SFSEvent(type, args);
        }
        #endregion

        #region Connection
        public void Connect(string host, int port)
        {
            Connect(new ConfigData { Host = host, Port = port });
        }

        /// <summary>Reaches the stand-in game server whatever the host and port; CONNECTION is raised on ProcessEvents.</summary>
        public void Connect(ConfigData cfg)
        {
            if (IsConnected || IsConnecting)
            {
                Warn("already connected");
                return;
            }
            Config = cfg ?? new ConfigData();
            IsConnecting = true;
            session = GameServer.Instance.Connect(this);
            bool ok = session != null;
            Enqueue(() =>
            {
                IsConnecting = false;
                IsConnected = ok && session != null;
                return ok ? Evt(SFSEvent.CONNECTION, "success", true)
                          : Evt(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection refused");
            });
        }

        /// <summary>Closes the connection; CONNECTION_LOST with reason "manual" is raised on ProcessEvents.</summary>
        public void Disconnect()
        {
            if (session == null) return;
            GameServer.Session s = session;
            lock (inbox) inbox.Clear();
            ConnectionLost("manual");
            s.Server.Disconnect(s);
        }

        /// <summary>The connection is gone (closed here or by the server).</summary>
        internal void ConnectionLost(string reason)
        {
            session = null;
            IsConnected = false;
            IsConnecting = false;
            Enqueue(() =>
            {
                ResetState();
                return Evt(SFSEvent.CONNECTION_LOST, "reason", reason);
            });
        }

        /// <summary>Hands the request to the stand-in server; dropped with a warning when not connected.</summary>
        public void Send(IRequest request)
        {
            if (!IsConnected || session == null)
            {
                Warn("not connected, " + (request == null ? "null request" : request.GetType().Name) + " dropped");
                return;
            }
            session.Server.Handle(session, request, LastJoinedRoom);
        }

        static void Warn(string message)
        {
            Console.Error.WriteLine("[Sfs2X] " + message);
        }
        #endregion

        #region What the server's messages change on this client
        internal void ResetState()
        {
            MySelf = null;
            LastJoinedRoom = null;
            CurrentZone = null;
            roomManager.rooms.Clear();
            roomManager.joined.Clear();
            userManager.users.Clear();
        }

        internal User ApplyUser(UserInfo info)
        {
            User u = userManager.GetUserById(info.Id);
            if (u == null)
            {
                u = new User(info.Id, info.Name);
                userManager.users.Add(u);
            }
            u.IsItMe = MySelf != null ? MySelf.Id == u.Id : u.IsItMe;
            u.vars.Clear();
            foreach (KeyValuePair<string, object> v in info.Vars) u.vars[v.Key] = new SFSUserVariable(v.Key, v.Value);
            return u;
        }

        internal Room ApplyRoom(RoomInfo info)
        {
            Room r = roomManager.GetRoomById(info.Id);
            if (r == null)
            {
                r = new Room(info.Id);
                roomManager.rooms.Add(r);
            }
            r.Name = info.Name;
            r.GroupId = info.GroupId;
            r.IsGame = info.IsGame;
            r.IsHidden = info.IsHidden;
            r.IsPasswordProtected = info.IsPasswordProtected;
            r.MaxUsers = info.MaxUsers;
            r.MaxSpectators = info.MaxSpectators;
            r.userCount = info.UserCount;
            r.specCount = info.SpectatorCount;
            r.vars.Clear();
            foreach (KeyValuePair<string, object> v in info.Vars) r.vars[v.Key] = new SFSRoomVariable(v.Key, v.Value);
            if (info.Members != null)
            {
                r.users.Clear();
                r.playerIds.Clear();
                foreach (KeyValuePair<UserInfo, int> m in info.Members) r.AddUser(ApplyUser(m.Key), m.Value);
            }
            return r;
        }

        internal void ApplyLogin(UserInfo me, string zone, List<RoomInfo> rooms)
        {
            ResetState();
            CurrentZone = zone;
            MySelf = ApplyUser(me);
            MySelf.IsItMe = true;
            foreach (RoomInfo r in rooms) ApplyRoom(r);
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

        internal void ApplyRoomVariables(Room r, List<KeyValuePair<string, object>> changed)
        {
            foreach (KeyValuePair<string, object> v in changed)
            {
                if (v.Value == null) r.vars.Remove(v.Key);
                else r.vars[v.Key] = new SFSRoomVariable(v.Key, v.Value);
            }
        }

        internal void ApplyUnsubscribe(string groupId)
        {
            roomManager.rooms.RemoveAll(r => r.GroupId == groupId && !r.IsJoined);
        }

        internal static ArrayList Names(List<KeyValuePair<string, object>> changed)
        {
            var names = new ArrayList();
            foreach (KeyValuePair<string, object> v in changed) names.Add(v.Key);
            return names;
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
    /// <summary>The socket engine: the in-process connection never drops by itself, so it never reconnects.</summary>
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
    /// <summary>Marker of classes the real library serializes by reflection; the stand-in sends objects in process.</summary>
    public interface SerializableSFSType { }
}
