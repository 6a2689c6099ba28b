using Sfs2X.Entities.Data;
using System;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// The header of a response.
    /// </summary>
    public class SGSFResponseHeader
    {
        public enum HeaderType
        {
            None=0,
            RequestResponse= 1,
            Message=2
        }

        /// <summary>
        /// The Type of the current response header object
        /// </summary>
        public HeaderType Type { get; private set; }

        /// <summary>
        /// The type of the current response
        /// (which response has been sent from the server)
        /// </summary>
        public SGSFResponseType ResponseType { get; private set; }

        /// <summary>
        /// The ID of the current response, it match with request's ID.
        /// </summary>
        public string ResponseId { get; private set; }

        /// <summary>
        /// The message type that sent from server to this client
        /// </summary>
        public SGSFMessageFromServerType MessageResponseType { get; private set; }

        /// <summary>
        /// The error code from server processing
        /// </summary>
        public SGSFErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Private, so headers are only built by ParseResponse.
        /// </summary>
        private SGSFResponseHeader()
        {

        }

        /// <summary>
        /// Decode the header of an incomming response object.
        /// </summary>
        /// <param name="response">The incomming data to decode</param>
        /// <returns>The response's header object represent header information</returns>
        public static SGSFResponseHeader ParseResponse(ISFSObject response)
        {
            SGSFResponseHeader resultHeader = new SGSFResponseHeader();

            try
            {
                // Layout: 0 is the bidirectional flag and 1 the error code; replies add id at 2
                // and type at 3, messages add the message type at 2. A missing or shorter header
                // throws.
                ISFSArray header = response.GetSFSArray(SGSFBaseMessageFromServer.HEADER_KEY);

                bool isBidirectional = header.GetBool(0);
                resultHeader.ErrorCode = (SGSFErrorCode)header.GetInt(1);

                // Fields of the other branch keep their defaults, so a message header has a null
                // ResponseId.
                if (isBidirectional)
                {
                    resultHeader.ResponseId = header.GetUtfString(2);
                    resultHeader.ResponseType = (SGSFResponseType) header.GetInt(3);
                    resultHeader.Type = HeaderType.RequestResponse;
                }
                else
                {
                    resultHeader.MessageResponseType = (SGSFMessageFromServerType)header.GetInt(2);
                    resultHeader.Type = HeaderType.Message;
                }
            }
            catch
            {
                // Rethrown unchanged so the caller decides how to handle a bad header.
                throw;
            }

            return resultHeader;
        }
    }
}
