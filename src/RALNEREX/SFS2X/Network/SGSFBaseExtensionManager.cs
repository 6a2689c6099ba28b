/*
 * An abstract Unity component that owns a SmartFox client, subscribes to its connection, login,
 * room and extension events, and re-raises them through public Action fields. Extension traffic
 * sent under the "$SG" command is split by its header into two kinds. Server-pushed messages are
 * built by reflection from a type table that a subclass fills in InitEventHandlers. Replies to
 * earlier Request calls are matched by id against a table of pending request units. Request
 * registers its unit before sending, and ProcessEvents, run from FixedUpdate, pumps the client's
 * event queue, then drops finished or expired units and advances the rest by the step time. Awake
 * calls InitSFS, which obtains the client, runs Init once and adds the listeners; OnDestroy
 * disconnects and unregisters handlers.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Exceptions;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using RALNEREX.SFS2X.Network.Shared_Data;
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// Subclasses supply the message-type table through InitEventHandlers and may supply their own
    /// client through CheckCreateClient or extra wiring through InitInternalHandlers.
    /// </summary>
    public abstract class SGSFBaseExtensionManager : MonoBehaviour
    {
        /// <summary>
        /// Maps each server message type to the class instantiated for every incoming message of
        /// that type; always reached through MessageFromServerHandler, which creates it on first
        /// use.
        /// </summary>
        private Dictionary<SGSFMessageFromServerType, Type> _messageFromServerHandler;

        /// <summary>
        /// Pending requests keyed by SGSFRequestUnit.Id; entries are added by AddRequest and
        /// removed only in ProcessRequests, never when a reply arrives.
        /// </summary>
        private Dictionary<string, SGSFRequestUnit> _requestManager;

        [HideInInspector]
        public bool isDevEvn;

        #region Properties


        /// <summary>
        /// Guards Init; InitSFS resets it to false whenever it assigns a new client, so Init runs
        /// again for that client.
        /// </summary>
        protected bool Initialized { get; private set; }

        /// <summary>
        /// Last lagValue received from a PING_PONG event; stays 0 until the first one arrives.
        /// </summary>
        public int AvgPing { get; private set; }

        /// <summary>
        /// If assigned before Awake, InitSFS keeps this client instead of asking CheckCreateClient
        /// or creating one.
        /// </summary>
        public SmartFox SFS { get; set; }

        /// <summary>
        /// host, port and zone are copied into a fresh ConfigData on every Connect, so edits take
        /// effect on the next connection; Login takes its own zone argument separately.
        /// </summary>
        public string host = "sfs.server.example", zone = "overload";
        public int port = 9933;
        public string version;

        public bool useEncryption;
        /// <summary>
        /// Applied only when InitSFS constructs the SmartFox itself, not to a client returned by
        /// CheckCreateClient.
        /// </summary>
        public bool useBlueBox;
        /// <summary>
        /// Copied into ConfigData.Debug on Connect.
        /// </summary>
        public bool debug;
        public bool showPing;
        #endregion

        #region Action handler
        /// <summary>
        /// Every listener starts as an empty delegate so it can be invoked without a subscriber;
        /// the handlers below still test for null in case a caller assigns null.
        /// </summary>
        public Action<bool> OnConnectionListener = delegate(bool a) { };
        public Action<string> OnConnectionLostListener = delegate(string a) { };
        public Action OnConnectionResumeListener = delegate() { };
        public Action OnConnectionRetryListener = delegate() { };
        public Action<int> OnPingPongListener = delegate(int a) { };
        public Action OnSocketErrorListener = delegate() { };
        public Action OnUDPInitListener = delegate() { };

        //login / logout / create user
        public Action<string, User, ISFSObject> OnLoginListener = delegate(string a, User b, ISFSObject c) { };
        public Action<string> OnLoginErrorListener = delegate(string a) { };
        public Action OnLogoutListener = delegate() { };

        //set room / var
        public Action OnRoomAddListener = delegate() { };
        public Action OnRoomRemoveListener = delegate() { };
        public Action OnRoomVariableUpdateListener = delegate() { };
        public Action OnRoomNameChangeListener = delegate() { };
        public Action OnRoomNameChangeErrorListener = delegate() { };
        public Action OnRoomPasswordStateChangeListener = delegate() { };
        public Action OnRoomPasswordStateChangeErrorListener = delegate() { };
        public Action OnRoomCapacityChangeListener = delegate() { };
        public Action OnRoomCapacityChangeErrorListener = delegate() { };
        /// <summary>
        /// First argument is the error message, passed as null on success; the room list is null on
        /// error.
        /// </summary>
        public Action<string, string, List<Room>> OnRoomGroupSubcribeListener = delegate(string a, string b, List<Room> c) { };
        public Action<string, string> OnRoomGroupUnSubcribeListener = delegate(string a, string b) { };

        //room user 
        public Action<Room> OnRoomJoinListener = delegate(Room a) { };
        public Action<string> OnRoomJoinErrorListener = delegate(string a) { };
        public Action OnRoomCreationErrorListener = delegate() { };
        public Action<User, Room> OnUserEnterRoomListener = delegate(User a, Room b) { };
        public Action<User, Room> OnUserExitRoomListener = delegate(User a, Room b) { };
        public Action<string> OnAdminMessageListener = delegate(string a) { };
        public Action<User, string> OnModeratorMessageListener = delegate(User a, string b) { };
        public Action OnPrivateMessageListener = delegate() { };
        public Action<User, string> OnPublicMessageListener = delegate(User a, string b) { };
        public Action OnPlayerToSpectatorListener = delegate() { };
        public Action OnPlayerToSpectatorErrorListener = delegate() { };
        public Action OnSpectatorToPlayerListener = delegate() { };
        public Action OnSpectatorToPlayerErrorListener = delegate() { };

        //game event
        public Action<BaseEvent, string, ISFSObject> OnExtensionResponseListener = delegate(BaseEvent a, string b, ISFSObject c) { };
        public Action OnObjectMessageListener = delegate() { };
        public Action OnUserVariableUpdateListener = delegate() { };
        public Action OnMMOItemVariableUpdateListener = delegate() { };
        public Action OnProximityListUpdateListener = delegate() { };
        public Action OnUserCountChangeListener = delegate() { };
        #endregion

        #region Manager

        /// <summary>
        /// Does nothing until a client exists. Client events are dispatched first, so a reply
        /// handled in this call can already mark its unit, and the request sweep that follows sees
        /// the new state in the same step.
        /// </summary>
        public void ProcessEvents()
        {
            if (SFS != null)
            {
                SFS.ProcessEvents();
                ProcessRequests();
            }
        }

        /// <summary>
        /// Convenience overload that parses replies as the base SGSFResponse type.
        /// </summary>
        public void Request(ISGSFRequest request, Action<SGSFResponse, SGSFRequestUnit.State, SGSFRequestUnit> callback = null, Room room = null, int timeout = 15)
        {
            Request<SGSFResponse>(request, callback, room, timeout);
        }

        /// <summary>
        /// Throws SFSError when no client exists. When disconnected and this is an OverloadSFS, a
        /// network error is shown but the unit is still registered and the send still attempted.
        /// </summary>
        public void Request<T>(ISGSFRequest request, Action<T, SGSFRequestUnit.State, SGSFRequestUnit> callback = null, Room room = null, int timeout = 15)
            where T : ISGSFResponse
        {
            if (SFS == null)
            {
                throw new SFSError("Not initialize");
            }

            if (!SFS.IsConnected && this is OverloadSFS) {
                OverloadSFS.Instance.ShowNetworkError("Network Error! Please Re-Login");
            }

            SGSFRequestUnit requestUnit = null;
            if (callback != null)
            {
                // The wrapper parses the raw reply into T and hands it over with the unit's state;
                // any exception from parsing or from the caller's callback is logged and
                // swallowed, so it cannot escape into event dispatch.
                requestUnit = new SGSFRequestUnit(request,
                    delegate (ISFSObject rawData, SGSFRequestUnit unit)
                    {
                        try
                        {
                            callback(SGSFBaseResponse.GetResponseData<T>(rawData), unit.StateStatus, unit);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Request callback error!");
                            Debug.LogException(ex);
                        }
                    }, timeout);
            }
            else
            {
                // A unit is tracked even without a callback, so its reply or timeout is still
                // consumed and the entry is later removed.
                requestUnit = new SGSFRequestUnit(request, null, timeout);
            }

            // Registered before sending so a fast reply can find its id. If a unit with the same
            // id is already pending, AddRequest keeps the old one, yet this request is still sent.
            AddRequest(requestUnit);
            // Every request goes through the single "$SG" command; the request's own data tells
            // the server what it is. A null room targets the zone-level extension.
            SFS.Send(new ExtensionRequest(COMMAND_NAME, request.GetRequestData(), room));
        }

        /// <summary>
        /// Fire-and-forget: no unit is created and no reply is tracked. Unlike Request, it silently
        /// returns when disconnected, and throws a bare NullReferenceException when no client
        /// exists.
        /// </summary>
        public void SendMessageToServer(ISGSFMessageToServer message, Room room = null)
        {
            if (SFS == null)
            {
                throw new System.NullReferenceException();
            }

            if (!SFS.IsConnected)
            {
                return;
            }

            SFS.Send(new ExtensionRequest(COMMAND_NAME, message.GetRequestData(), room));
        }

        /// <summary>
        /// Lazily creates the table so subclasses and Init can use it before anything else touches
        /// it.
        /// </summary>
        public Dictionary<SGSFMessageFromServerType, Type> MessageFromServerHandler
        {
            get
            {
                if (_messageFromServerHandler == null)
                {
                    _messageFromServerHandler = new Dictionary<SGSFMessageFromServerType, Type>();
                }

                return _messageFromServerHandler;
            }
        }

        /// <summary>
        /// Lazily creates the pending-request table on first access.
        /// </summary>
        public Dictionary<string, SGSFRequestUnit> RequestManager
        {
            get
            {
                if (_requestManager == null)
                {
                    _requestManager = new Dictionary<string, SGSFRequestUnit>();
                }

                return _requestManager;
            }
        }

        /// <summary>
        /// Works in two passes because removing from a Dictionary while enumerating it throws. Null
        /// entries, units reporting IsTimeOut and units in state Completed are dropped without any
        /// callback; units in state Timeout get OnTimeout first and are then dropped.
        /// </summary>
        private void ProcessRequests()
        {
            HashSet<string> removedRequest = new HashSet<string>();
            foreach (var request in RequestManager)
            {
                if (request.Value == null
                    || request.Value.IsTimeOut
                    || request.Value.StateStatus == SGSFRequestUnit.State.Completed)

                {
                    removedRequest.Add(request.Key);
                    continue;
                }

                if (request.Value != null &&
                    request.Value.StateStatus == SGSFRequestUnit.State.Timeout)
                {
                    request.Value.OnTimeout();
                    removedRequest.Add(request.Key);
                    continue;
                }
            }

            if (removedRequest.Count > 0)
            {
                lock (RequestManager)
                {
                    foreach (string key in removedRequest)
                    {
                        RequestManager.Remove(key);
                    }
                }
            }

            // Called from FixedUpdate, where Unity's Time.deltaTime returns the fixed step; with a
            // 0.02 s step, each pass advances every surviving unit by 0.02. Units removed above
            // are not advanced.
            float deltaTime = Time.deltaTime;
            foreach (var request in RequestManager)
            {
                if (request.Value == null)
                {
                    continue;
                }

                request.Value.Requesting(deltaTime);
            }
        }

        /// <summary>
        /// Any failure parsing the header, or an unexpected exception outside the inner blocks, is
        /// caught by the outer handler and logged as an invalid header. Header types other than the
        /// two below are ignored.
        /// </summary>
        private void OnReceivedMessage(BaseEvent evt, ISFSObject data)
        {
            try
            {
                SGSFResponseHeader header = SGSFResponseHeader.ParseResponse(data);
                switch (header.Type)
                {
                    //message from server
                    case SGSFResponseHeader.HeaderType.Message:
                        if (MessageFromServerHandler.ContainsKey(header.MessageResponseType))
                        {
                            bool readDataSuccess = false;
                            ISGSMessageFromServer msgFromServer = null;
                            try
                            {
                                Type handlerType = MessageFromServerHandler[header.MessageResponseType];
                                // The handler class needs a constructor taking the two hash codes
                                // as arguments; if none matches, Activator throws, which is logged
                                // here and the message is skipped.
                                msgFromServer = (ISGSMessageFromServer)Activator.CreateInstance(handlerType, 
                                    header.MessageResponseType.GetHashCode(), header.ErrorCode.GetHashCode());
                                // Only the body array stored under "$D" is given to the handler;
                                // the header is not passed on.
                                msgFromServer.Read(data.GetSFSArray(BODY_KEY));
                                readDataSuccess = true;
                            }
                            catch (Exception ex)
                            {
                                Debug.LogErrorFormat("Could not read the data of messageType={0}", header.MessageResponseType);
                                Debug.LogException(ex);
                                readDataSuccess = false;
                            }

                            // Process runs only after Read succeeded, and its failures are logged
                            // separately, so a read error and a processing error can be told apart
                            // in the log.
                            if (readDataSuccess)
                            {
                                try
                                {
                                    msgFromServer.Process();
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogErrorFormat("Could not process message messageType={0}", header.MessageResponseType);
                                    Debug.LogException(ex);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("Could not found message handler for messageType={0}", header.MessageResponseType);
                        }
                        break;


                    // object request
                    case SGSFResponseHeader.HeaderType.RequestResponse:
                        // The reply is routed by ResponseId. A reply whose unit was already
                        // removed, for example after timing out, is only logged.
                        if (RequestManager.ContainsKey(header.ResponseId))
                        {
                            try
                            {
                                SGSFRequestUnit unit = RequestManager[header.ResponseId];
                                // The unit receives the whole payload, header included. It stays
                                // in the table until ProcessRequests sees its new state.
                                unit.OnCompleted(data);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogErrorFormat("Could not read the data of requestType={0}, id={1}", header.ResponseType, header.ResponseId);
                                Debug.LogException(ex);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("Could not found request handler for requestType={0}", header.ResponseType);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Invalid header response from server!");
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Ignores null units and ids already present, so the first unit registered under an id
        /// wins.
        /// </summary>
        private void AddRequest(SGSFRequestUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            if (RequestManager.ContainsKey(unit.Id))
            {
                return;
            }

            RequestManager.Add(unit.Id, unit);
        }
        #endregion

        #region implemented abstract members

        /// <summary>
        /// Called once per client from Init with the lazily-created table; subclasses add a message
        /// type to handler class entry for each server message they accept.
        /// </summary>
        protected abstract void InitEventHandlers(Dictionary<SGSFMessageFromServerType, Type> messageFromServer);

        /// <summary>
        /// InitInternalHandlers runs before InitEventHandlers, and both see the client that InitSFS
        /// has just assigned.
        /// </summary>
        private void Init()
        {
            if (Initialized)
            {
                return;
            }

            InitInternalHandlers(SFS);
            InitEventHandlers(MessageFromServerHandler);
            Initialized = true;
        }

        /// <summary>
        /// Hook for subclasses to supply a client; returning null makes InitSFS construct a default
        /// SmartFox.
        /// </summary>
        protected virtual SmartFox CheckCreateClient()
        {
            return null;
        }

        /// <summary>
        /// Optional hook for extra wiring on the client; empty by default.
        /// </summary>
        protected virtual void InitInternalHandlers(SmartFox sfs)
        {
        }

        /// <summary>
        /// COMMAND_NAME tags this manager's extension traffic both ways; HEADER_KEY and BODY_KEY
        /// name the header and body entries inside those payloads.
        /// </summary>
        private const string COMMAND_NAME = "$SG";
        public const string HEADER_KEY = "$H";
        public const string BODY_KEY = "$D";

        /// <summary>
        /// Reads the "cmd" and "params" entries of the extension event and routes on the command
        /// name.
        /// </summary>
        private void OnExtensionResponse(BaseEvent evt)
        {
            String cmd = (string)evt.Params["cmd"];
            ISFSObject param = (ISFSObject)evt.Params["params"];
            if (COMMAND_NAME.Equals(cmd))
            {
                OnReceivedMessage(evt, param);
            }
            else
            {
                OnExtensionResponseListener(evt, cmd, param);
            }
        }

        //connection
        public void Connect()
        {
            if (SFS == null)
            {
                throw new NullReferenceException("SFS null");
            }
            else if (SFS.IsConnected || SFS.IsConnecting)
            {
                return;
            }

            ConfigData cfg = new ConfigData();
            cfg.Host = host;
            cfg.Port = port;
            cfg.Zone = zone;
            cfg.Debug = debug;

            if (SFS.GetSocketEngine() != null
                && SFS.GetSocketEngine().IsReconnecting)
            {
                SFS.GetSocketEngine().StopReconnection();
            }

            SFS.Connect(cfg);
        }

        //disconnect
        public void Disconnect()
        {
            if (SFS.IsConnected)
            {
               SFS.Disconnect();
            }
        }

        //user login
        public void Login(String userName, String password, ISFSObject login_data = null, string zone = "")
        {
            SFS.Send(new LoginRequest(userName, password, zone, login_data));
        }

        //user logout
        public void Logout()
        {
            SFS.Send(new LogoutRequest());
        }

        //print info message
        public void OnInfoMessage(BaseEvent evt)
        {
            String msg = (String)evt.Params["message"];
            Debug.Log("[SFS2X INFO] " + msg);
        }

        //print warn message
        public void OnWarnMessage(BaseEvent evt)
        {
            String msg = (String)evt.Params["message"];
            Debug.Log("[SFS2X WARN] " + msg);
        }

        //print error
        public void OnErrorMessage(BaseEvent evt)
        {
            String msg = (String)evt.Params["message"];
            Debug.Log("[SFS2X ERROR] " + msg);
        }

        //on connected
        private void OnConnection(BaseEvent evt)
        {
            if (OnConnectionListener != null)
            {
                OnConnectionListener((bool)evt.Params["success"]);
            }
        }

        //on connection lost
        private void OnConnectionLost(BaseEvent evt)
        {
            if (OnConnectionLostListener != null)
            {
                OnConnectionLostListener((string)evt.Params["reason"]);
            }
        }

        //Update ping
        private void OnPingPong(BaseEvent evt)
        {
            AvgPing = (int)evt.Params["lagValue"];

            if (OnPingPongListener != null)
            {
                OnPingPongListener(AvgPing);
            }
        }

        //on logined
        private void OnLogin(BaseEvent evt)
        {
            String zone = (string)evt.Params["zone"];
            User user = (User)evt.Params["user"];
            ISFSObject data = (ISFSObject)evt.Params["data"];

            if (OnLoginListener != null)
            {
                OnLoginListener(zone, user, data);
            }
        }

        //on login error
        private void OnLoginError(BaseEvent evt)
        {
            // Only the error message reaches the listener; other event parameters are dropped.
            if (OnLoginErrorListener != null)
            {
                OnLoginErrorListener((string)evt.Params["errorMessage"]);
            }
        }

        //on logout
        private void OnLogout(BaseEvent evt)
        {
            if (OnLogoutListener != null)
            {
                OnLogoutListener();
            }
        }

        /// <summary>
        /// Forwards the joined room to the listener after formatting the event parameters.
        /// </summary>
        private void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            printParams("OnRoomJoin", evt);

            if (OnRoomJoinListener != null)
            {
                OnRoomJoinListener(room);
            }
        }

        /// <summary>
        /// Forwards the join error message from "errorMessage".
        /// </summary>
        private void OnRoomJoinError(BaseEvent evt)
        {
            printParams("OnRoomJoinError", evt);
            if (OnRoomJoinErrorListener != null)
            {
                OnRoomJoinErrorListener((string)evt.Params["errorMessage"]);
            }
        }

        /// <summary>
        /// Forwards the entering user and the room entered.
        /// </summary>
        private void OnUserEnterRoom(BaseEvent evt)
        {
            printParams("OnUserEnterRoom", evt);
            User user = (User)evt.Params["user"];
            Room room = (Room)evt.Params["room"];

            if (OnUserEnterRoomListener != null)
            {
                OnUserEnterRoomListener(user, room);
            }
        }

        /// <summary>
        /// The room is read only when the leaving user is not SFS.MySelf; when the local user
        /// leaves, the listener receives a null room.
        /// </summary>
        private void OnUserExitRoom(BaseEvent evt)
        {
            printParams("OnUserExitRoom", evt);
            User user = (User)evt.Params["user"];
            Room room = null;
            if (user != SFS.MySelf)
            {
                room = (Room)evt.Params["room"];
            }

            if (OnUserExitRoomListener != null)
            {
                OnUserExitRoomListener(user, room);
            }
        }

        /// <summary>
        /// Forwards the sender and message text of a public chat message.
        /// </summary>
        private void OnPublicMessage(BaseEvent evt)
        {
            User user = (User)evt.Params["sender"];
            String message = (String)evt.Params["message"];

            if (OnPublicMessageListener != null)
            {
                OnPublicMessageListener(user, message);
            }
        }

        /// <summary>
        /// Forwards the sender and text of a moderator message.
        /// </summary>
        private void OnModeratorMessage(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            String message = (string)evt.Params["message"];

            if (OnModeratorMessageListener != null)
            {
                OnModeratorMessageListener(sender, message);
            }
        }

        /// <summary>
        /// Admin messages carry no sender here; only the text is forwarded.
        /// </summary>
        private void OnAdminMessage(BaseEvent evt)
        {
            String message = (String)evt.Params["message"];

            if (OnAdminMessageListener != null)
            {
                OnAdminMessageListener(message);
            }
        }

        /// <summary>
        /// Success path of the shared subscribe listener: error is null and the newly visible rooms
        /// are passed.
        /// </summary>
        private void OnRoomGroupSubcribe(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            List<Room> roomList = (List<Room>)evt.Params["newRooms"]; 

            if (OnRoomGroupSubcribeListener != null)
            {
                OnRoomGroupSubcribeListener(null, groupId, roomList);
            }
        }

        /// <summary>
        /// Success path of the shared unsubscribe listener: error is null.
        /// </summary>
        private void OnRoomGroupUnSubcribe(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];

            if (OnRoomGroupUnSubcribeListener != null)
            {
                OnRoomGroupUnSubcribeListener(null, groupId);
            }
        }

        /// <summary>
        /// Error path reuses the subscribe listener with the error text and a null room list.
        /// </summary>
        private void OnRoomGroupSubcribeError(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            string error = (string)evt.Params["errorMessage"]; 

            if (OnRoomGroupSubcribeListener != null)
            {
                OnRoomGroupSubcribeListener(error, groupId, null);
            }
        }

        /// <summary>
        /// Error path reuses the unsubscribe listener with the error text.
        /// </summary>
        private void OnRoomGroupUnSubcribeError(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            string error = (string)evt.Params["errorMessage"];

            if (OnRoomGroupUnSubcribeListener != null)
            {
                OnRoomGroupUnSubcribeListener(error, groupId);
            }
        }
        #endregion

        #region INITIALIZED

        /// <summary>
        /// Builds one "[key : value]" entry per event parameter, each followed by a newline, after
        /// the event name.
        /// </summary>
        public static void printParams(string eventName, BaseEvent evt)
        {
            string result = eventName + ": ";
            foreach (var key in evt.Params.Keys)
            {
                result += string.Format("[{0} : {1}]\n", key, evt.Params[key]);
            }
        }

        /// <summary>
        /// Overrides must call the base method, or no client is created and no listeners are
        /// registered.
        /// </summary>
        public virtual void Awake()
        {
            InitSFS();
        }

        /// <summary>
        /// Returns early when no client exists. It disconnects first, then unregisters handlers and
        /// clears the message-type table.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (SFS == null)
            {
                return;
            }
            Disconnect();

            SFS.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
            SFS.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            SFS.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
            SFS.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            SFS.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
            SFS.RemoveEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            SFS.RemoveEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            SFS.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            SFS.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, OnRoomGroupSubcribe);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, OnRoomGroupUnSubcribe);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, OnRoomGroupSubcribeError);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE_ERROR, OnRoomGroupUnSubcribeError);
            SFS.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            SFS.RemoveEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
            SFS.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

            MessageFromServerHandler.Clear();
        }

        /// <summary>
        /// The client comes first from an existing assignment, then from CheckCreateClient, then
        /// from a new SmartFox; each newly assigned client resets Initialized so Init runs for it.
        /// Listeners are added on every call.
        /// </summary>
        public void InitSFS()
        {
            if (SFS == null)
            {
                SFS = CheckCreateClient();
                Initialized = false;
            }

            if (SFS == null)
            {
                SFS = new SmartFox();
                SFS.UseBlueBox = useBlueBox;
                Initialized = false;
            }

            if (!Initialized)
            {
                Init();
                Initialized = true;
            }

            //add listener events  
            SFS.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            SFS.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            SFS.AddEventListener(SFSEvent.PING_PONG, OnPingPong);
            SFS.AddEventListener(SFSEvent.LOGIN, OnLogin);
            SFS.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            SFS.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            SFS.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            SFS.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            SFS.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            SFS.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, OnRoomGroupSubcribe);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, OnRoomGroupUnSubcribe);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, OnRoomGroupSubcribeError);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE_ERROR, OnRoomGroupUnSubcribeError);
            SFS.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            SFS.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
            SFS.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }

        /// <summary>
        /// Pumps network events and request timeouts at the fixed physics rate rather than once per
        /// rendered frame.
        /// </summary>
        private void FixedUpdate()
        {
            ProcessEvents();
        }

        #endregion  
    }
}
