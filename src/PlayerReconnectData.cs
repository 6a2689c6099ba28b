using UnityEngine;

/// <summary>
/// Reconnect snapshot. It is serialized by the read/write pair in GeneratedNetworkCode.
/// </summary>
public struct PlayerReconnectData
{
    public ushort countKilled; /// count killed

    public ushort countDead; /// count dead

    public ushort countAssist; /// count assist

    public ushort timeStart;

    public short currentHP; /// update current hp

    /// <summary>
    /// Per the existing note, -1 means the stored max HP is left unchanged.
    /// </summary>
    public short maxHP; /// update max hp - if this value = -1 => not update

    public Vector3 pos; /// position

    public Vector3 rot; /// rotation

    public bool isRespawning;
}
