// Stand-in for the SmartFox 2X client library's entities (Sfs2X.Entities: Room, User, Buddy) and their
// managers (Sfs2X.Entities.Managers): the client's own view of the rooms and users, kept in step with
// what the server sends by the SmartFox stand-in while it raises the events.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public class User
    {
        internal readonly Dictionary<string, UserVariable> vars = new Dictionary<string, UserVariable>();

        internal User(int id, string name) { Id = id; Name = name; }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsItMe { get; internal set; }

        public bool IsJoinedInRoom(Room room) { return room != null && room.ContainsUser(this); }
        public bool IsPlayerInRoom(Room room) { return room != null && room.PlayerIdOf(this) > 0; }
        public bool IsSpectatorInRoom(Room room) { return room != null && room.PlayerIdOf(this) < 0; }
        public int GetPlayerId(Room room) { return room == null ? 0 : room.PlayerIdOf(this); }

        public bool ContainsVariable(string name) { return vars.ContainsKey(name); }
        public UserVariable GetVariable(string name) { UserVariable v; vars.TryGetValue(name, out v); return v; }
        public List<UserVariable> GetVariables() { return new List<UserVariable>(vars.Values); }

        public override string ToString() { return "[User: " + Name + ", Id: " + Id + ", isMe: " + IsItMe + "]"; }
    }

    public class Room
    {
        internal readonly List<User> users = new List<User>();
        internal readonly Dictionary<int, int> playerIds = new Dictionary<int, int>();
        internal readonly Dictionary<string, RoomVariable> vars = new Dictionary<string, RoomVariable>();
        internal int userCount, specCount;

        internal Room(int id) { Id = id; }

        public int Id { get; private set; }
        public string Name { get; internal set; }
        public string GroupId { get; internal set; }
        public bool IsGame { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsJoined { get; internal set; }
        public bool IsPasswordProtected { get; internal set; }
        public int MaxUsers { get; internal set; }
        public int MaxSpectators { get; internal set; }
        public int Capacity { get { return MaxUsers + MaxSpectators; } }

        /// <summary>Players in a game room, everyone in another room; the server's count for a room the client is not in.</summary>
        public int UserCount { get { return !IsJoined ? userCount : IsGame ? PlayerList.Count : users.Count; } }
        public int SpectatorCount { get { return !IsGame ? 0 : IsJoined ? SpectatorList.Count : specCount; } }

        public List<User> UserList { get { return new List<User>(users); } }
        public List<User> PlayerList { get { return users.FindAll(u => PlayerIdOf(u) > 0); } }
        public List<User> SpectatorList { get { return users.FindAll(u => PlayerIdOf(u) < 0); } }

        internal int PlayerIdOf(User u) { int p; return u != null && playerIds.TryGetValue(u.Id, out p) ? p : 0; }

        internal void AddUser(User u, int playerId)
        {
            if (!users.Contains(u)) users.Add(u);
            playerIds[u.Id] = playerId;
        }

        internal void RemoveUser(User u)
        {
            users.Remove(u);
            playerIds.Remove(u.Id);
        }

        public bool ContainsUser(User user) { return users.Contains(user); }
        public User GetUserByName(string name) { return users.Find(u => u.Name == name); }
        public User GetUserById(int id) { return users.Find(u => u.Id == id); }

        public bool ContainsVariable(string name) { return vars.ContainsKey(name); }
        public RoomVariable GetVariable(string name) { RoomVariable v; vars.TryGetValue(name, out v); return v; }
        public List<RoomVariable> GetVariables() { return new List<RoomVariable>(vars.Values); }

        public override string ToString() { return "[Room: " + Name + ", Id: " + Id + ", GroupId: " + GroupId + "]"; }
    }

    /// <summary>A buddy of the buddy list, as the server sends it (BUDDY_LIST_INIT, BUDDY_ADD, BUDDY_ONLINE_STATE_UPDATE).</summary>
    public class Buddy
    {
        internal readonly Dictionary<string, BuddyVariable> vars = new Dictionary<string, BuddyVariable>();

        internal Buddy(int id, string name) { Id = id; Name = name; }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsOnline { get; internal set; }

        public bool ContainsVariable(string name) { return vars.ContainsKey(name); }
        public BuddyVariable GetVariable(string name) { BuddyVariable v; vars.TryGetValue(name, out v); return v; }
    }
}

namespace Sfs2X.Entities.Managers
{
    public interface IRoomManager
    {
        List<Room> GetRoomList();
        Room GetRoomById(int id);
        Room GetRoomByName(string name);
        List<Room> GetRoomListFromGroup(string groupId);
        List<Room> GetJoinedRooms();
    }

    public interface IUserManager
    {
        int UserCount { get; }
        User GetUserByName(string name);
        User GetUserById(int id);
        bool ContainsUser(User user);
        List<User> GetUserList();
    }

    public interface IBuddyManager
    {
        bool Inited { get; }
        string MyNickName { get; }
        bool MyOnlineState { get; }
        Buddy GetBuddyByName(string name);
        List<Buddy> BuddyList { get; }
    }

    public class SFSRoomManager : IRoomManager
    {
        internal readonly List<Room> rooms = new List<Room>();
        internal readonly List<Room> joined = new List<Room>();

        public List<Room> GetRoomList() { return new List<Room>(rooms); }
        public Room GetRoomById(int id) { return rooms.Find(r => r.Id == id); }
        public Room GetRoomByName(string name) { return rooms.Find(r => r.Name == name); }
        public List<Room> GetRoomListFromGroup(string groupId) { return rooms.FindAll(r => r.GroupId == groupId); }
        public List<Room> GetJoinedRooms() { return new List<Room>(joined); }
    }

    public class SFSUserManager : IUserManager
    {
        internal readonly List<User> users = new List<User>();

        public int UserCount { get { return users.Count; } }
        public User GetUserByName(string name) { return users.Find(u => u.Name == name); }
        public User GetUserById(int id) { return users.Find(u => u.Id == id); }
        public bool ContainsUser(User user) { return users.Contains(user); }
        public List<User> GetUserList() { return new List<User>(users); }
    }

    /// <summary>The buddy list once BUDDY_LIST_INIT has come (empty and offline before); no nickname is ever set.</summary>
    public class SFSBuddyManager : IBuddyManager
    {
        internal bool inited, myOnlineState;
        internal readonly List<Buddy> buddies = new List<Buddy>();

        public bool Inited { get { return inited; } }
        /// <summary>
        /// A fixed null in this stub, unlike SmartFox, whose buddy manager returns the current
        /// user's nickname when one has been set in the buddy list system (kept in a reserved buddy
        /// variable).
        /// </summary>
        public string MyNickName { get { return null; } }
        public bool MyOnlineState { get { return inited && myOnlineState; } }
        public Buddy GetBuddyByName(string name) { return buddies.Find(b => b.Name == name); }
        public List<Buddy> BuddyList { get { return new List<Buddy>(buddies); } }
    }
}
