// The stand-in game server's plain part of custom rooms, NOT the real zone extension's. A player of a quick or custom room
// holds a slot of the room variable listPlayerInRoom (uid, slot, nickname, level; the team is the slot's parity), the
// lowest free one when joining, and the user variables team (its slot's), car_chosen and support_skill (its request's); so
// does a player who joins the start's room of a battle server started by hand (PrepareRoom). createCustomRoom makes a
// room of the group its TypeRoom names (0 customsolo, 1 customteam, 2 customteamcapture) with the map (MapId, else
// --map), the host ("creator") and the password (Pass), joins the creator and tells the users in the lobby
// (customRoomAdded); getCustomRooms lists the rooms (arrRooms); joinCustomRoom joins a player, or answers the client's
// codes: 98 in it already, 100 full, 102 started, 103 no password, 104 a wrong one, 105 no
// such room; changeMap sets mapId; changeTeam moves the player to a free slot (4 when taken); kickUserCustomRoom takes a
// player out, who gets the host's reasonKick; startGameCustomRoom starts the room's match as a quick room's (StartRoom),
// its battle server giving no reward (a custom group). A room left empty is removed (customRoomRemoved). A reply handed
// for one of these commands (reply file or test) is answered instead. Match time and countdown are the start's options.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace SmartFoxStandIn
{
    public sealed partial class GameServer
    {
        static readonly string[] CustomGroups = { "customsolo", "customteam", "customteamcapture" };
        /// <summary>The players of a custom room (the client's slots: ConfigGameLogic's MaxUserCustomRoom).</summary>
        const int CustomPlayers = 6;
        const string Slots = "listPlayerInRoom";

        /// <summary>A custom room's command, answered here; false for any other command.</summary>
        bool CustomRoom(SUser u, string cmd, ISFSObject p)
        {
            SRoom r = rooms.Find(x => CustomGroups.Contains(x.GroupId) && x.Users.Contains(u)), to;
            int code = 0;
            switch (cmd)
            {
                case "createCustomRoom":
                    string name = "custom" + (lastRoomId + 1);
                    CreateRoom(name, CustomGroups[p.GetInt("TypeRoom")], true, CustomPlayers, 0, p.GetUtfString("Pass"));
                    to = RoomByName(name);
                    SetRoomVars(to, Pairs(Data("gameStarted", false, "mapId", p.ContainsKey("MapId") ? p.GetInt("MapId") : QuickMap,
                        "gameMode", p.GetInt("TypeRoom"), "gameTime", QuickTime, "creator", u.Name)));
                    Sit(u, to, p);
                    foreach (SUser x in RoomByName(LOBBY_NAME).Users) SendExtension(x, "customRoomAdded", Listed(to), -1);
                    break;
                case "getCustomRooms":
                    var list = new SFSArray();
                    foreach (SRoom x in rooms.Where(x => CustomGroups.Contains(x.GroupId))) list.AddSFSObject(Listed(x));
                    SendExtension(u, cmd, Data("code", 0, "arrRooms", list), -1);
                    return true;
                case "joinCustomRoom":
                    to = rooms.Find(x => x.Id == p.GetInt("RoomID") && CustomGroups.Contains(x.GroupId));
                    code = to == null ? 105 : to.Users.Contains(u) ? 98 : (bool)to.Vars["gameStarted"] ? 102
                        : to.Password != null && !p.ContainsKey("Pass") ? 103
                        : to.Password != null && p.GetUtfString("Pass") != to.Password ? 104 : Seats(to).Size() >= to.MaxUsers ? 100 : 0;
                    if (code == 0) Sit(u, to, p);
                    SendExtension(u, cmd, Data("code", code, "roomId", p.GetInt("RoomID")), -1);
                    return true;
                case "changeMap":
                    SetRoomVars(r, Pairs(Data("mapId", p.GetInt("mapId"))));
                    break;
                case "changeTeam":
                    if (Each(Seats(r)).Any(s => s.GetByte("slot") == p.GetInt("slotId"))) code = 4;
                    else Seat(r, u, (byte)p.GetInt("slotId"));
                    break;
                case "kickUserCustomRoom":
                    SUser kicked = r?.Users.Find(x => x.Id == p.GetInt("id"));
                    if (kicked == null) return true;
                    SendExtension(kicked, cmd, Data("code", 0, "reasonKick", p.GetUtfString("reasonKick")), -1);
                    Leave(kicked, r);
                    return true;
                case "startGameCustomRoom":
                    StartRoom(r, QuickCountdown);
                    break;
                default:
                    return false;
            }
            SendExtension(u, cmd, Data("code", code), -1);
            return true;
        }

        /// <summary>A player joins a quick or custom room and takes its lowest free slot, with the car and support skill
        /// of its request (p, when it names them).</summary>
        bool Sit(SUser u, SRoom r, ISFSObject p)
        {
            if (!Join(u, r, null, false, null, false)) return false;
            SitDown(u, r, p);
            return true;
        }

        void SitDown(SUser u, SRoom r, ISFSObject p)
        {
            byte slot = 0;
            while (Each(Seats(r)).Any(s => s.GetByte("slot") == slot)) slot++;
            Seat(r, u, slot);
            if (p != null && p.ContainsKey("car_chosen"))
                SetUserVars(u, Pairs(Data("car_chosen", p.GetInt("car_chosen"), "support_skill", p.GetInt("support_skill"))));
        }

        /// <summary>The user's slot in listPlayerInRoom (this one, or none when slot is null), and its team (user variable
        /// team: 0 team A, 1 team B).</summary>
        void Seat(SRoom r, SUser u, byte? slot)
        {
            var seats = new SFSArray();
            foreach (ISFSObject s in Each(Seats(r)).Where(s => s.GetUtfString("uid") != u.Name)) seats.AddSFSObject(s);
            object level;
            u.Vars.TryGetValue("LEVEL", out level);
            if (slot.HasValue) seats.AddSFSObject(Data("uid", u.Name, "slot", slot.Value, "nickname", u.Vars["NICK_NAME"], "level", level));
            SetRoomVars(r, Pairs(Data(Slots, seats)));
            if (slot.HasValue) SetUserVars(u, Pairs(Data("team", slot.Value % 2)));
        }

        ISFSArray Seats(SRoom r)
        {
            return r.Vars.ContainsKey(Slots) ? (ISFSArray)r.Vars[Slots] : new SFSArray();
        }

        static IEnumerable<ISFSObject> Each(ISFSArray seats)
        {
            return Enumerable.Range(0, seats.Size()).Select(seats.GetSFSObject);
        }

        /// <summary>A player has left a room: its slot is freed; a custom room left empty is removed.</summary>
        void Unseat(SUser u, SRoom r)
        {
            if (!r.Vars.ContainsKey(Slots)) return;
            if (Each(Seats(r)).Any(s => s.GetUtfString("uid") == u.Name)) Seat(r, u, null);
            if (!CustomGroups.Contains(r.GroupId) || r.Users.Count > 0) return;
            rooms.Remove(r);
            foreach (SUser x in RoomByName(LOBBY_NAME).Users) SendExtension(x, "customRoomRemoved", Data("roomId", r.Id), -1);
        }

        /// <summary>A custom room as the room list reads it.</summary>
        SFSObject Listed(SRoom r)
        {
            return Data("roomId", r.Id, "mapId", r.Vars["mapId"], "countUserInRoom", Seats(r).Size(), "maxUsers", r.MaxUsers,
                "passProtected", r.Password != null, "groupId", r.GroupId, "roomTitle", r.Name);
        }
    }
}
