/*
 * Pairs a received invitation with the Time.time it arrived and keeps the invitation's Id
 * alongside.
 */
using UnityEngine;
using Sfs2X.Entities.Invitation;

public class CWInvitation
{
    public int id;
    public float timeReceive;
    public Invitation invitation;

    public CWInvitation(float _timeReceive, Invitation _invitation)
    {
        timeReceive = _timeReceive;
        invitation = _invitation;
        id = _invitation.Id;
    }
}
