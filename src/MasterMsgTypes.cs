/// <summary>
/// Master server messages. Only the room entry is used; it is written and read by the pair in
/// GeneratedNetworkCode.
/// </summary>
public class MasterMsgTypes
{
    public class Room
    {
        public string name;
        public string comment;
        public bool passwordProtected;
        public int playerLimit;
        public string hostIp;
        public int hostPort;
        public int connectionId;
    }
}
