/// <summary>
/// Two kinds, Connection with value 0 and ModifyNode with value 1.
/// </summary>
public enum ConnectionType
{
    Connection = 0,

    ModifyNode = 1
}
