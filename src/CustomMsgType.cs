using UnityEngine.Networking;

/// <summary>
/// The game's own UNet message ids, above the engine's, and their messages.
/// </summary>
public class CustomMsgType
{
    /// <summary>
    /// Player prefab handshake: the server asks with the controller id, and the client answers
    /// with its car, team, skills and reconnect data.
    /// </summary>
    public const short Prefab = MsgType.Highest + 1;

    public class PlayerPrefabMsg : MessageBase
    {
        public short controllerID;
        public PlayerPrefabProperties playerProps;
        public PlayerReconnectData playerReconnectData;

        #region Automatic-Generation
        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)controllerID);
            Unity.GeneratedNetworkCode._WritePlayerPrefabProperties_None(writer, playerProps);
            Unity.GeneratedNetworkCode._WritePlayerReconnectData_None(writer, playerReconnectData);
        }

        public override void Deserialize(NetworkReader reader)
        {
            controllerID = (short)reader.ReadPackedUInt32();
            playerProps = Unity.GeneratedNetworkCode._ReadPlayerPrefabProperties_None(reader);
            playerReconnectData = Unity.GeneratedNetworkCode._ReadPlayerReconnectData_None(reader);
        }
        #endregion
    }
}
