using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;

/// <summary>
/// Provides static shortcuts that build SmartFox requests and send them through the connection of
/// the OverloadSFS singleton. It also generates short unique message ids and counts users across
/// the rooms a room manager lists.
/// </summary>
public sealed class SFSUtils
{
	private const int GENERATE_ID_QUEUE_SIZE 	= 100;
	private const float GENERATE_ID_THRESHOLD 	= 0.3f;
	private const int GENERATE_ID_MIN_SIZE 		= 30;

    private static Queue<string> _cacheGeneratedId;
	private static long _lastTick;

	/// <summary>
	/// Ids come from a cache refilled to 100 whenever fewer than 30 remain. Each is the current
	/// tick count (raised past the previous id's value) in base64 with '+', '/' and padding removed.
	/// Removing them can make two ticks read the same, so an id already queued is made again from
	/// the next tick.
	/// </summary>
	public static string MessageIdentifier { 
		get {
			if (_cacheGeneratedId == null)
                _cacheGeneratedId = new Queue<string>();
			string generatedValue = string.Empty;
            lock(_cacheGeneratedId)
            {
			    // The cache is refilled only when fewer than 30 ids remain, and it is topped up to
			    // 100; with 25 left, the loop runs 75 times.
			    if (_cacheGeneratedId.Count < GENERATE_ID_MIN_SIZE)
			    {
				    for (int i = (GENERATE_ID_QUEUE_SIZE - _cacheGeneratedId.Count); i > 0; i--)
				    {
					    string id;
					    // A long is eight bytes, which encode to twelve base64 characters ending
					    // in one '=' pad. After trimming, an id has at most eleven characters, and
					    // fewer if '+' or '/' were removed.
					    do
						    id = Convert.ToBase64String(BitConverter.GetBytes(_lastTick = Math.Max(_lastTick + 1, DateTime.Now.Ticks)))
							    .Replace("+", string.Empty).Replace("/", string.Empty).TrimEnd(new char[]{'='});
					    while (_cacheGeneratedId.Contains(id));
					    _cacheGeneratedId.Enqueue(id);
				    }
			    }
                generatedValue = _cacheGeneratedId.Dequeue();
            }
            return generatedValue;
		}
	}

	public static void Login(string user, string pwd, string zone, ISFSObject param = null)
	{
		// A null param selects the constructor without extra login parameters.
		if (param == null)
			OverloadSFS.Instance.SFS.Send(new LoginRequest(user, pwd, zone));
		else
			OverloadSFS.Instance.SFS.Send(new LoginRequest(user, pwd, zone, param));
	}

	public static void Logout()
	{
		OverloadSFS.Instance.SFS.Send(new LogoutRequest());
	}

	public static void JoinRoom(object id, bool asSpectator = true, string pwd = "", bool leaveLastJoinRoom = true)
	{
		int? leaveId = null;
		// When asked, and when a last joined room exists, that room is left in the same request;
		// otherwise leaveId stays null and no room is left.
		if (leaveLastJoinRoom && OverloadSFS.Instance.SFS.LastJoinedRoom != null)
			leaveId = OverloadSFS.Instance.SFS.LastJoinedRoom.Id;
		OverloadSFS.Instance.SFS.Send(new JoinRoomRequest(id, pwd, leaveId, asSpectator));
	}

	public static void LeaveRoom(Room room = null)
	{
		OverloadSFS.Instance.SFS.Send(new LeaveRoomRequest(room));
	}

	public static void SubscribeRoom(string groupId)
	{
		OverloadSFS.Instance.SFS.Send(new SubscribeRoomGroupRequest(groupId));
	}

	public static void UnSubscribeRoom(string groupId)
	{
		OverloadSFS.Instance.SFS.Send(new UnsubscribeRoomGroupRequest(groupId));
	}

	public static void PingPong()
	{
		OverloadSFS.Instance.SFS.Send(new PingPongRequest());
	}

	public static void PublicMessage(string msg, ISFSObject parameters = null, Room targetRoom = null)
	{
		OverloadSFS.Instance.SFS.Send(new PublicMessageRequest(msg, parameters, targetRoom));
	}

	public static void PrivateMessage(string msg, int recipientId, ISFSObject parameters = null)
	{
		OverloadSFS.Instance.SFS.Send(new PrivateMessageRequest(msg, recipientId, parameters));
	}

	public static int CountAllUsersInJoinedRoom(Sfs2X.Entities.Managers.IRoomManager roomManager)
	{
        int count = 0;
        // Sums UserCount over every room the manager lists, calling GetRoomList again on each
        // pass; an empty list gives 0.
        for (int i = 0; i < roomManager.GetRoomList().Count; i++)
            count += roomManager.GetRoomList()[i].UserCount;
        return count;
	}
}
