// Stand-in for the SmartFox 2X client library's invitations (Sfs2X.Entities.Invitation): an invitation
// as the invitee receives it (id, inviter, seconds for the answer, the inviter's parameters) and the
// reply kinds.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Invitation
{
    public enum InvitationReply { ACCEPT = 0, REFUSE = 1, EXPIRED = 255 }

    public interface Invitation
    {
        int Id { get; }
        User Inviter { get; }
        User Invitee { get; }
        int SecondsForAnswer { get; }
        ISFSObject Params { get; }
    }

    public class SFSInvitation : Invitation
    {
        public SFSInvitation(User inviter, User invitee, int secondsForAnswer = 15, ISFSObject parameters = null)
        {
            Id = -1;
            Inviter = inviter;
            Invitee = invitee;
            SecondsForAnswer = secondsForAnswer;
            Params = parameters;
        }

        public int Id { get; internal set; }
        public User Inviter { get; private set; }
        public User Invitee { get; private set; }
        public int SecondsForAnswer { get; private set; }
        public ISFSObject Params { get; private set; }
    }
}
