// Stand-in for the SmartFox 2X client library's requests (Sfs2X.Requests, .Game, .Buddylist): each keeps
// what it was made with; SmartFox.Send sends those fields by name to the stand-in game server (stubs/GameServer), which
// answers with the events the real server would send.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        internal readonly string userName, password, zoneName;
        internal readonly ISFSObject parameters;

        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
        {
            this.userName = userName; this.password = password; this.zoneName = zoneName; this.parameters = parameters;
        }
    }

    public class LogoutRequest : IRequest { }

    public class JoinRoomRequest : IRequest
    {
        internal readonly object id;
        internal readonly string pass;
        internal readonly int? roomIdToLeave;
        internal readonly bool asSpectator;

        /// <param name="id">the room's id (int) or name (string)</param>
        public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null, bool asSpect = false)
        {
            this.id = id; this.pass = pass; this.roomIdToLeave = roomIdToLeave; asSpectator = asSpect;
        }
    }

    public class LeaveRoomRequest : IRequest
    {
        internal readonly Room room;

        public LeaveRoomRequest(Room room = null) { this.room = room; }
    }

    public class ExtensionRequest : IRequest
    {
        internal readonly string extCmd;
        internal readonly ISFSObject parameters;
        internal readonly Room room;

        /// <summary>
        /// In this stub useUDP is ignored and never stored, so the request goes over the same
        /// connection as every other request, whereas the real client sends an extension request
        /// over UDP when useUDP is true.
        /// </summary>
        public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null, bool useUDP = false)
        {
            this.extCmd = extCmd; this.parameters = parameters; this.room = room;
        }
    }

    public class PublicMessageRequest : IRequest
    {
        internal readonly string message;
        internal readonly ISFSObject parameters;
        internal readonly Room targetRoom;

        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
        {
            this.message = message; this.parameters = parameters; this.targetRoom = targetRoom;
        }
    }

    public class PrivateMessageRequest : IRequest
    {
        internal readonly string message;
        internal readonly int recipientId;
        internal readonly ISFSObject parameters;

        public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null)
        {
            this.message = message; this.recipientId = recipientId; this.parameters = parameters;
        }
    }

    public class SetRoomVariablesRequest : IRequest
    {
        internal readonly List<RoomVariable> roomVariables;
        internal readonly Room room;

        public SetRoomVariablesRequest(ICollection<RoomVariable> roomVariables, Room room = null)
        {
            this.roomVariables = new List<RoomVariable>(roomVariables); this.room = room;
        }
    }

    public class SetUserVariablesRequest : IRequest
    {
        internal readonly List<UserVariable> userVariables;

        public SetUserVariablesRequest(ICollection<UserVariable> userVariables)
        {
            this.userVariables = new List<UserVariable>(userVariables);
        }
    }

    public class SubscribeRoomGroupRequest : IRequest
    {
        internal readonly string groupId;

        public SubscribeRoomGroupRequest(string groupId) { this.groupId = groupId; }
    }

    public class UnsubscribeRoomGroupRequest : IRequest
    {
        internal readonly string groupId;

        public UnsubscribeRoomGroupRequest(string groupId) { this.groupId = groupId; }
    }

    public class PingPongRequest : IRequest { }
}

namespace Sfs2X.Requests.Game
{
    public class InviteUsersRequest : IRequest
    {
        internal readonly List<object> invitedUsers;
        internal readonly int secondsForAnswer;
        internal readonly ISFSObject parameters;

        /// <param name="invitedUsers">User objects (the code invites no Buddy)</param>
        public InviteUsersRequest(List<object> invitedUsers, int secondsForAnswer, ISFSObject parameters)
        {
            this.invitedUsers = new List<object>(invitedUsers); this.secondsForAnswer = secondsForAnswer; this.parameters = parameters;
        }
    }

    public class InvitationReplyRequest : IRequest
    {
        internal readonly Sfs2X.Entities.Invitation.Invitation invitation;
        internal readonly Sfs2X.Entities.Invitation.InvitationReply reply;
        internal readonly ISFSObject parameters;

        public InvitationReplyRequest(Sfs2X.Entities.Invitation.Invitation invitation, Sfs2X.Entities.Invitation.InvitationReply invitationReply, ISFSObject parameters = null)
        {
            this.invitation = invitation; reply = invitationReply; this.parameters = parameters;
        }
    }
}

namespace Sfs2X.Requests.Buddylist
{
    public class InitBuddyListRequest : IRequest { }

    public class AddBuddyRequest : IRequest
    {
        internal readonly string buddyName;

        public AddBuddyRequest(string buddyName) { this.buddyName = buddyName; }
    }

    public class GoOnlineRequest : IRequest
    {
        internal readonly bool online;

        public GoOnlineRequest(bool online) { this.online = online; }
    }
}
