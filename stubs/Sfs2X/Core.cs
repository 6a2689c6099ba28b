// Stand-in for the SmartFox 2X client library's events (Sfs2X.Core): BaseEvent with its string-keyed
// Params, the SFSEvent and SFSBuddyEvent type names, and the listener delegate. The SmartFox stand-in
// queues them and raises them in ProcessEvents.
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary<string, object> args = null)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }

        public string Type { get; set; }

        public IDictionary<string, object> Params { get; set; }

        public object Target { get; set; }

        public override string ToString() { return Type + " " + string.Join(", ", Params.Keys); }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_COUNT_CHANGE = "userCountChange";
        public const string ROOM_GROUP_SUBSCRIBE = "roomGroupSubscribe";
        public const string ROOM_GROUP_UNSUBSCRIBE = "roomGroupUnsubscribe";
        public const string ROOM_GROUP_SUBSCRIBE_ERROR = "roomGroupSubscribeError";
        public const string ROOM_GROUP_UNSUBSCRIBE_ERROR = "roomGroupUnsubscribeError";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string ADMIN_MESSAGE = "adminMessage";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PING_PONG = "pingPong";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string INVITATION = "invitation";
        public const string INVITATION_REPLY = "invitationReply";
        public const string INVITATION_REPLY_ERROR = "invitationReplyError";

        public SFSEvent(string type, IDictionary<string, object> args = null) : base(type, args) { }
    }

    public class SFSBuddyEvent : BaseEvent
    {
        public const string BUDDY_LIST_INIT = "buddyListInit";
        public const string BUDDY_ERROR = "buddyError";
        public const string BUDDY_ONLINE_STATE_UPDATE = "buddyOnlineStateChange";
        public const string BUDDY_VARIABLES_UPDATE = "buddyVariablesUpdate";
        public const string BUDDY_ADD = "buddyAdd";
        public const string BUDDY_REMOVE = "buddyRemove";
        public const string BUDDY_BLOCK = "buddyBlock";
        public const string BUDDY_MESSAGE = "buddyMessage";

        public SFSBuddyEvent(string type, IDictionary<string, object> args = null) : base(type, args) { }
    }
}
