using System.Globalization;
using UnityEngine;

/// <summary>
/// Colors of the UI: stamina bar bands, notification sides and disabled stars.
/// </summary>
public static class ColorUtils
{
    public const string NOTI_SIDE_ALLY = "#2A7BE4";
    public const string NOTI_SIDE_ENEMY = "#D9342B";
    public const string STAR_DISABLE = "#5A5A5A";
    public const string NORMAL_PLUS_ICON = "#FFFFFF";

    public static readonly Color ColorRegenGreen = GetColorByHex("#3DC13C");
    public static readonly Color ColorRegenYellow = GetColorByHex("#F2C81B");
    public static readonly Color ColorRegenRed = GetColorByHex("#E0352B");

    /// <summary>
    /// Reads "#RRGGBB" or "#RRGGBBAA", with or without the '#'; alpha is 1 when not given. For
    /// example, "#FF000080" is red at half alpha. Text that is not such a color gives white.
    /// </summary>
    public static Color GetColorByHex(string hex)
    {
        hex = hex.TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            Debug.LogWarning("Not a hex color: " + hex);
            return Color.white;
        }
        if (hex.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }
}
