using Sfs2X.Entities.Data;
using System;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// A default implementation of ISGSMessageFromServer
    /// </summary>
    public abstract class SGSFBaseMessageFromServer : ISGSMessageFromServer
    {
        /// <summary>
        /// The key that maps the header data in request object
        /// </summary>
        public const string HEADER_KEY = "$H";

        /// <summary>
        /// The key that maps body data in request object
        /// </summary>
        public const string BODY_KEY = "$D";

        /// <summary>
        /// The cast does not check the value, so an int with no named member still yields a value
        /// of this enum.
        /// </summary>
        public SGSFMessageFromServerType Type { get; protected set; }

        public SGSFErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Create a message with the corresponding message type and error code
        /// </summary>
        /// <param name="type">The message type. It can be cast to SGSFMessageFromServerType</param>
        /// <param name="errorCode">The error code of response header from server</param>
        public SGSFBaseMessageFromServer(int type, int errorCode)
        {
            // Both casts accept any int; an unknown type or error code is kept as its raw number
            // rather than rejected.
            Type = (SGSFMessageFromServerType)type;
            ErrorCode = (SGSFErrorCode)errorCode;
        }

        /// <summary>
        /// This method should read data from {*body *} argument and bind data object of this class
        /// </summary>
        /// <param name="body">The total body data from the message</param>
        public abstract void Read(ISFSArray body);

        /// <summary>
        /// This method can be invoke when you want to process extra logic other than create the object type.
        /// </summary>
        public abstract void Process();
    }

    /// <summary>
    /// A default implementation of ISGSFMessageToServer
    /// </summary>
    public abstract class SGSFBaseMessageToServer : ISGSFMessageToServer
    {
        public SGSFMessageToServerType MessageType { get; protected set; }

        /// <summary>
        /// Create a new message to server
        /// </summary>
        /// <param name="type">The message type</param>
        public SGSFBaseMessageToServer(SGSFMessageToServerType type)
        {
            MessageType = type;
        }

        /// <summary>
        /// When overrided, it should write the message data to the body array
        /// </summary>
        /// <param name="body">The total body data that is writtabled</param>
        public abstract void Write(ISFSArray body);

        /// <summary>
        /// Get request formated data that can be sent to the server
        /// </summary>
        /// <returns>An ISFSObject which is formated data for sending to the server</returns>
        public ISFSObject GetRequestData()
        {
            ISFSObject data = new SFSObject();

            //HEADER
            ISFSArray headerData = new SFSArray();
            // Outbound message header layout is [false, type], with no request id; the body goes
            // under BODY_KEY.
            headerData.AddBool(false);              //isRequest is false, not a request type
            // The type is sent as the integer from the enum's GetHashCode.
            headerData.AddInt(MessageType.GetHashCode());

            //BODY
            ISFSArray bodyData = new SFSArray();
            // The subclass fills the body before it is attached, so anything it writes is sent in
            // declaration order.
            Write(bodyData);

            data.PutSFSArray(SGSFBaseMessageFromServer.HEADER_KEY, headerData);
            data.PutSFSArray(SGSFBaseMessageFromServer.BODY_KEY, bodyData);

            return data;
        }
    }

    /// <summary>
    /// A default implementation of SGSFBaseRequest
    /// </summary>
    public abstract class SGSFBaseRequest : ISGSFRequest
    {
        public SGSFRequestType RequestType { get; protected set; }

        public string RequestId { get; private set; }

        /// <summary>
        /// Create a object request with the corresponding requestType and a new requestId
        /// </summary>
        /// <param name="type">The request type, can be cast to SGSFRequestType using (int)</param>
        public SGSFBaseRequest(SGSFRequestType type)
        {
            RequestType = type;
            // The id is read once here, so every GetRequestData call on this object sends the same
            // id.
            RequestId = SFSUtils.MessageIdentifier;
        }

        /// <summary>
        /// When overrided, it should write the request data to the body array
        /// </summary>
        /// <param name="body">The total body data that is writtabled</param>
        public abstract void Write(ISFSArray body);

        /// <summary>
        /// Get request formated data that can be sent to the server
        /// </summary>
        /// <returns>An ISFSObject which is formated data for sending as game request</returns>
        public ISFSObject GetRequestData()
        {
            ISFSObject data = new SFSObject();

            //HEADER
            ISFSArray headerData = new SFSArray();
            // Request header layout is [true, type, id]; the id at index 2 is what the reply
            // header echoes back.
            headerData.AddBool(true);               //isRequest is true
            headerData.AddInt(RequestType.GetHashCode());
            headerData.AddUtfString(RequestId);

            //BODY
            ISFSArray bodyData = new SFSArray();
            Write(bodyData);

            data.PutSFSArray(SGSFBaseMessageFromServer.HEADER_KEY, headerData);
            data.PutSFSArray(SGSFBaseMessageFromServer.BODY_KEY, bodyData);

            return data;
        }

        public string GetRequestId()
        {
            return RequestId;
        }

        public SGSFRequestType GetRequestType()
        {
            return RequestType;
        }
    }

    /// <summary>
    /// A default implementation of SGSFBaseResponse
    /// </summary>
    public abstract class SGSFBaseResponse : ISGSFResponse
    {
        public SGSFResponseType Type { get; protected set; }

        public string Id { get; private set; }

        public SGSFErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Create a response with the corresponding reponseType and responseId
        /// </summary>
        /// <param name="type">The response type. It can be cast to SGSFResponseType</param>
        /// <param name="id">The request id from the original request</param>
        /// <param name="errorCode">The error code of response header from server</param>
        public SGSFBaseResponse(int type, string id, int errorCode)
        {
            Type = (SGSFResponseType)type;
            Id = id;
            ErrorCode = (SGSFErrorCode)errorCode;
        }

        /// <summary>
        /// This method should read data from {*body *} argument and bind data object of this class
        /// </summary>
        /// <param name="body">The total body data from the message</param>
        public abstract void Read(ISFSArray body);

        /// <summary>
        /// Get the specified response data and try to parse it
        /// </summary>
        /// <typeparam name="T">The type of the response</typeparam>
        /// <param name="response">The full response object</param>
        /// <returns>A response with the specified class type</returns>
        public static T GetResponseData<T>(ISFSObject response) where T : ISGSFResponse
        {
            bool isReadableResponse = false;
            // Stays default(T), which is null for a class, whenever the header cannot be read.
            T result = default(T);

            SGSFResponseHeader header = null;
            try
            {
                header = SGSFResponseHeader.ParseResponse(response);

                //probably only be directed here while trying to parse the broadcast response header

                if (header.Type != SGSFResponseHeader.HeaderType.RequestResponse)
                {
                    // Caught just below, so a push message passed here logs an error and yields
                    // default(T).
                    throw new Exception("The response must be bidirectional but it appear in un-bidirectional type!");
                }

                // T must have a public constructor taking (int, string, int); otherwise this
                // throws, is logged, and default(T) is returned.
                result = (T)Activator.CreateInstance(typeof(T),
                    (int)header.ResponseType,
                    header.ResponseId,
                    header.ErrorCode.GetHashCode());

                isReadableResponse = true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Invalid header: {0}", e.StackTrace);
                UnityEngine.Debug.LogException(e);
            }

            // The body is read only when the header produced an instance.
            if (isReadableResponse)
            {
                try
                {
                    ISFSArray body = response.GetSFSArray(SGSFBaseMessageFromServer.BODY_KEY);
                    // A failure here is only logged, and the instance is still returned with
                    // whatever Read had set.
                    result.Read(body);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogErrorFormat("Could not read the data of requestType={0}, id={1}, class={2}, reason={3}",
                        header.ResponseType, header.ResponseId, typeof(T), e.StackTrace);
                }
            }

            return result;
        }
    }
}
