using UnityEngine;

/// <summary>
/// Single-character chat channel codes. Each value must stay distinct from the others.
/// </summary>
public class ChatType
{
    public const char Room = 'r';
    public const char World = 'w';
    public const char Noti = 'i';
}
