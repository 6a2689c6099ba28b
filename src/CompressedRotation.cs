/// <summary>
/// Holds a byte index and three shorts, which GeneratedNetworkCode sends as packed integers.
/// </summary>
public struct CompressedRotation
{
    public byte maxIndex;

    public short a;

    public short b;

    public short c;
}
