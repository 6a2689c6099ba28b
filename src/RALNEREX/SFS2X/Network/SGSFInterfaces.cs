using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// A typed request to the server. It travels under the "$SG" command, and its reply is matched
    /// back to it by the request id.
    /// </summary>
    public interface ISGSFRequest
    {
        /// <summary>
        /// Get request formated data that can be sent to the server
        /// </summary>
        ISFSObject GetRequestData();

        string GetRequestId();

        SGSFRequestType GetRequestType();
    }

    /// <summary>
    /// A reply to an ISGSFRequest. An implementation needs a public (int type, string id, int errorCode)
    /// constructor, which is how GetResponseData creates it.
    /// </summary>
    public interface ISGSFResponse
    {
        /// <summary>
        /// Read the body of the reply into this object
        /// </summary>
        void Read(ISFSArray body);
    }

    /// <summary>
    /// A message the server pushes without a request. An implementation needs a public
    /// (int type, int errorCode) constructor, which is how the manager creates its handler.
    /// </summary>
    public interface ISGSMessageFromServer
    {
        void Read(ISFSArray body);

        /// <summary>
        /// Runs after Read, to apply the message to the game
        /// </summary>
        void Process();
    }

    /// <summary>
    /// A one-way message to the server: no reply, no id, no timeout.
    /// </summary>
    public interface ISGSFMessageToServer
    {
        ISFSObject GetRequestData();
    }
}
