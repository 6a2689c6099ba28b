/// <summary>
/// Per-player data that GeneratedNetworkCode writes and reads field by field in declaration order.
/// arrCarChip comes last and is sent as a count-prefixed array.
/// </summary>
public struct PlayerPrefabProperties
{
    public short prefabIndex;

    public byte team;

    public byte slotId;

    public byte stamina;

    public uint unetId;

    public string userID;

    public string nickname;

    public int skinId;

    public int carId;

    public ushort level;

    public ushort idSkillSupport;

    public ushort maxKillStreak;

    public ushort timeStart;

    public string playerSkill;

    public string playerChip;

    public CarChipPlayerPrefab[] arrCarChip;
}
