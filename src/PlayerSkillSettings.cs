/*
 * Holds one shared copy of the skill settings asset, loaded from Resources on first access, plus
 * static player-skill data.
 */
using UnityEngine;
using System.Collections.Generic;
public class PlayerSkillSettings : ScriptableObject
{
    private static PlayerSkillSettings instance;
    public static PlayerSkillSettings Instance
    {
        get
        {
            if (instance == null)
            {
                // The asset must be named PlayerSkillSettings under a Resources folder. If it is
                // missing, an empty runtime instance is created instead, so Instance never returns
                // null.
                instance = Resources.Load("PlayerSkillSettings") as PlayerSkillSettings;
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<PlayerSkillSettings>();
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Static fields belong to the class, not to the loaded asset, so Unity does not serialize them
    /// and they start empty each run.
    /// </summary>
    public static Dictionary<int,int> dictPlayerSkills = new Dictionary<int, int>();
    public static string strSkills = string.Empty;
    public static void Edit()
	{
	}
}
