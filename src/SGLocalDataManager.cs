/*
 * Static helpers that read and write PlayerPrefs values, using the LocalDataType enum name as the
 * key. LoadData and SaveData handle only int, float and string. For any other type argument
 * LoadData returns default(T) and SaveData writes nothing. SaveDataJson serializes any value to a
 * JSON string with JsonFx.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class SGLocalDataManager
{
    /// <summary>
    /// Missing keys return PlayerPrefs defaults: 0, 0f or an empty string.
    /// </summary>
    public static T LoadData<T>(LocalDataType dataType)
    {
        object val = default(T);
        var type = typeof(T);
        try
        {
            switch (System.Type.GetTypeCode(type))
            {
                case System.TypeCode.Int32: //INT
                    {
                        val = System.Convert.ChangeType(PlayerPrefs.GetInt(dataType.ToString()), type);
                        break;
                    }
                case System.TypeCode.Single: //FLOAT
                    {
                        val = System.Convert.ChangeType(PlayerPrefs.GetFloat(dataType.ToString()), type);
                        break;
                    }
                case System.TypeCode.String: //STRING
                    {
                        val = System.Convert.ChangeType(PlayerPrefs.GetString(dataType.ToString()), type);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        catch (System.ArgumentException ex)
        {
            Debug.LogErrorFormat("Error: {0}", ex.StackTrace);
            // val becomes null. The cast at the return then gives null for string and throws for
            // int or float.
            val = null;
        }

        return (T)val;

    }

    /// <summary>
    /// Convert.ChangeType runs before the switch so each unboxing cast matches the stored type.
    /// PlayerPrefs.Save runs after the switch, even when the type is not supported.
    /// </summary>
    public static void SaveData<T>(LocalDataType dataType, T data)
    {
        object val = default(T);
        var type = typeof(T);
        try
        {
            val = System.Convert.ChangeType(data, typeof(T));
            switch (System.Type.GetTypeCode(type))
            {
                case System.TypeCode.Int32: //INT
                    {
                        PlayerPrefs.SetInt(dataType.ToString(), (int)val);
                        break;
                    }
                case System.TypeCode.Single: //FLOAT
                    {
                        PlayerPrefs.SetFloat(dataType.ToString(), (float)val);
                        break;
                    }
                case System.TypeCode.String: //STRING
                    {
                        PlayerPrefs.SetString(dataType.ToString(), (string)val);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            PlayerPrefs.Save();
        }
        catch (System.ArgumentException ex)
        {
            Debug.LogErrorFormat("Error: {0}", ex.StackTrace);
            Debug.LogErrorFormat("Error LocalDataType [Data:{0}, Type:{1}]", dataType.ToString(), type.ToString());
        }
    }

    /// <summary>
    /// Catches every exception, not only ArgumentException, so a serialization failure is logged
    /// instead of thrown.
    /// </summary>
    public static void SaveDataJson<T>(LocalDataType dataType, T data)
    {
        try
        {
            string val = JsonWriter.Serialize(data);
            PlayerPrefs.SetString(dataType.ToString(), val);
            PlayerPrefs.Save();
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("Error: {0}", ex.StackTrace);
            Debug.LogErrorFormat("Error LocalDataType [Data:{0}, Type:{1}]", dataType.ToString(), typeof(T).ToString());
        }
    }

    public static void DeleteKey(LocalDataType dataType)
    {
        PlayerPrefs.DeleteKey(dataType.ToString());
    }
}
