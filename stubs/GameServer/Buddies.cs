// The stand-in game server's plain buddy list, NOT the real SmartFox server's. Each user name's list (its buddies' names
// and its own online state, offline until GoOnlineRequest) is kept while the server runs. InitBuddyListRequest answers
// BUDDY_LIST_INIT (the buddies, each online when logged in and set online, and the user's own state); once the list is
// initialized in a login, AddBuddyRequest adds a logged-in user by name (BUDDY_ADD) and GoOnlineRequest sets the state,
// telling the users whose initialized list holds this one (BUDDY_ONLINE_STATE_UPDATE); before that, BUDDY_ERROR.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace SmartFoxStandIn
{
    public sealed partial class GameServer
    {
        sealed class BuddyList
        {
            public bool Online;
            public readonly List<string> Names = new List<string>();
        }

        readonly Dictionary<string, BuddyList> buddyLists = new Dictionary<string, BuddyList>();
        readonly HashSet<SUser> buddyListInited = new HashSet<SUser>();

        void BuddyRequest(SUser u, string kind, ISFSObject req)
        {
            BuddyList list;
            if (!buddyLists.TryGetValue(u.Name, out list)) buddyLists[u.Name] = list = new BuddyList();
            if (kind == "InitBuddyListRequest")
            {
                buddyListInited.Add(u);
                var buddies = new SFSArray();
                foreach (string name in list.Names) buddies.AddSFSObject(BuddyInfo(name));
                Post(u, Evt(SFSBuddyEvent.BUDDY_LIST_INIT, "buddyList", buddies, "online", list.Online));
                return;
            }
            string buddy = req.GetUtfString("buddyName");
            string error = !buddyListInited.Contains(u) ? "The buddy list is not initialized"
                : kind == "AddBuddyRequest" && (UserByName(buddy) == null || buddy == u.Name || list.Names.Contains(buddy)) ? "Buddy " + buddy + " can't be added"
                : null;
            if (error != null)
            {
                Post(u, Evt(SFSBuddyEvent.BUDDY_ERROR, "errorMessage", error));
            }
            else if (kind == "AddBuddyRequest")
            {
                list.Names.Add(buddy);
                Post(u, Evt(SFSBuddyEvent.BUDDY_ADD, "buddy", BuddyInfo(buddy)));
            }
            else
            {
                list.Online = req.GetBool("online");
                foreach (SUser holder in users.Where(x => x != u && buddyListInited.Contains(x) && buddyLists[x.Name].Names.Contains(u.Name)))
                    Post(holder, Evt(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, "buddy", BuddyInfo(u.Name), "isItMe", false));
            }
        }

        /// <summary>What the server sends of a buddy: the user's id (-1 when not logged in), name and online state.</summary>
        SFSObject BuddyInfo(string name)
        {
            SUser user = UserByName(name);
            BuddyList list;
            bool online = user != null && buddyLists.TryGetValue(name, out list) && list.Online;
            return Data("id", user == null ? -1 : user.Id, "name", name, "online", online);
        }
    }
}
