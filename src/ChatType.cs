using UnityEngine;

/// <summary>
/// Single-character chat channel codes. Each value must stay distinct from the others.
/// </summary>
public class ChatType
{
    public const char Room = 'r';
    public const char World = 'w';
    public const char Noti = 'i';

    // The digit in front of a public message: 0 lobby (world) chat, 1 custom room chat.
    public const int WORLD_CHAT = 0;
    public const int CUSTOM_ROOM_CHAT = 1;
}
