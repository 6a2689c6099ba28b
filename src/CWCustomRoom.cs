/// <summary>
/// Plain data holder for one custom room as listed to the player: ids, current and maximum player
/// counts, map and title text, a group id and whether joining needs a password.
/// </summary>
public class CWCustomRoom
{
    public int roomId;
    public int mapId;
    public int countUserInRoom;
    public int maxUserInRoom;
    public string mapName;
    public string roomTitle;
    public string groupId;
    public bool isPassProtected;//Pass protection room

    public CWCustomRoom(int _roomId, int _mapId, int _countUserInRoom, int _maxUserInRoom, string _mapName, string _roomTitle, string _groupId, bool _isPassProtected)
    {
        roomId = _roomId;
        mapId = _mapId;
        mapName = _mapName;
        countUserInRoom = _countUserInRoom;
        maxUserInRoom = _maxUserInRoom;
        roomTitle = _roomTitle;
        groupId = _groupId;
        isPassProtected = _isPassProtected;
    }
}
