using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// Implementation of SGSFBaseResponse. Used to convert response data received from server
    /// to view data in client app.
    /// Note: The response must be bidirectional type.
    /// </summary>
    public class SGSFResponse : SGSFBaseResponse
    {
        /// <summary>
        /// This signature is the one GetResponseData creates through Activator.
        /// </summary>
        public SGSFResponse(int type, string id, int errorCode) : base(type, id, errorCode)
        {
        }

        /// <summary>
        /// The body is ignored, so only Type, Id and ErrorCode carry data.
        /// </summary>
        public override void Read(ISFSArray body)
        {
            return;
        }

        public override string ToString()
        {
            return string.Format("[SGSFResponseHeader] Type={0}, ErrorCode={1}, Id={2}", Type, ErrorCode, Id);
        }
    }
}
