/*
 * Holds daily quest progress as an int-to-int map, with its table name, the field keys for quest
 * id and count, and an int callback.
 */
using System;
using System.Collections.Generic;
using SmartFoxServer.Entities.Data;
using DarkTonic.MasterAudio;
using UnityEngine;

public class PlayerDailyQuest {

    public const string KEY_TABLE = "overload_user_daily_quest";

    public const string KEY_QUEST_ID = "questID"; //int : quest id
    public const string KEY_QUEST_COUNT = "questCount"; //int : quest count

    public Dictionary<int, int> dictQuest = new Dictionary<int, int>();

    public Action<int> OnCompleteQuest;
}
