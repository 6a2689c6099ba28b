/*
 * Looks up display text in the loaded string config, turning escaped line breaks into real ones,
 * and refreshes all active UILocalize components on request.
 */
using UnityEngine;
using System;

public class SGLocalizationManager
{
    #region public
    public static string GetString(string id)
    {
        // Returns "@error@" when the table is not loaded. An unknown ID comes back in parentheses,
        // for example "(menu_play)".
        if (SGConfigManager.configString == null || !SGConfigManager.configString.isLoaded)
        {
            return "@error@";
        }
        if (SGConfigManager.configString.GetStringItem(id) == null) return String.Format("({0})", id);

        string returnValue = SGConfigManager.configString.GetStringItem(id).String;
        // The two characters backslash and n become a real newline, so Line1\nLine2 turns into two
        // lines. Surrounding double quotes are then trimmed.
        string[] myString = returnValue.Split(new string[] { "\\n" }, StringSplitOptions.None);
        returnValue = "";
        for (int i = 0; i < myString.Length; i++)
        {
            if (i == myString.Length - 1)
            {
                returnValue = returnValue + myString[i];
                break;
            }
            returnValue = returnValue + myString[i] + "\n";
        }
        returnValue = returnValue.Trim(new char[] { '\"' });

        return returnValue;
    }

    public static void ReloadLanguage()
    {
        // FindObjectsOfType returns only active objects, so inactive labels are not refreshed.
        UILocalize[] uiLocalizes = UnityEngine.Object.FindObjectsOfType(typeof(UILocalize)) as UILocalize[];
        foreach (UILocalize label in uiLocalizes)
        {
            label.OnLocalize();
        }
    }

    #endregion
}
