/// <summary>
/// Plain data for one player's detail panel: identity, level, match counters and car stats, with
/// fire rate and chips kept as strings.
/// </summary>
public class UserDetail {
    public string userID;
    public string avatarName;
    public string nickname;
    public ushort level;
    public ushort countKill;
    public ushort countDead;
    public ushort countAssist;
    public ushort maxKillstreak;
    public short armor;
    public float speed;
    public short kineticDamage;
    public string fireRate;
    public string strCarChips;
}
