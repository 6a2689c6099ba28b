using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Time conversions for the server's timestamps, enum names from config tables, and image
/// downloads.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The server sends times as milliseconds since 1970-01-01 00:00 UTC. The DateTime is in UTC,
    /// so differences between two of them and against DateTime.UtcNow hold in any time zone.
    /// </summary>
    public static DateTime ConvertMilsecToDateTime(long milsec)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(milsec).UtcDateTime;
    }

    /// <summary>
    /// Time left from now until the timestamp; negative once it is past. For example, a stamina
    /// timestamp 25 minutes ahead gives 25 minutes.
    /// </summary>
    public static TimeSpan GetTimeSpanFromNowByMilsec(long milsec)
    {
        return ConvertMilsecToDateTime(milsec) - DateTime.UtcNow;
    }

    /// <summary>
    /// The enum member named exactly value (as in the config tables' name column), else
    /// defaultValue.
    /// </summary>
    public static T ToEnum<T>(string value, T defaultValue) where T : struct
    {
        if (string.IsNullOrEmpty(value) || !Enum.IsDefined(typeof(T), value))
        {
            return defaultValue;
        }
        return (T)Enum.Parse(typeof(T), value);
    }

    /// <summary>
    /// Downloads the image on host's coroutines; the callback gets the texture, or null when the
    /// download fails.
    /// </summary>
    public static void GetImageFromUrl(MonoBehaviour host, string url, Action<Texture2D> callback)
    {
        host.StartCoroutine(GetImageFromUrl_Coroutine(url, callback));
    }

    static IEnumerator GetImageFromUrl_Coroutine(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
    }
}
