/*
 * Builds the daily quest panel at Start. It instantiates one prefab row for each entry in the
 * player's quest dictionary, fills the row from the quest config for that id, activates it and
 * keeps it in QuestList.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestList : MonoBehaviour
{
    public GameObject PrefabObj;
    public GameObject ContentObj;

    public List<DailyQuestItem> QuestList;

    private void Start()
    {
        CreateList();
    }

    public void CreateList()
    {
        PlayerDailyQuest playerDailyQuest = Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest;

        foreach (var item in playerDailyQuest.dictQuest)
        {
            // The config record is used without a null check, so every quest id the player holds
            // needs a config entry.
            ConfigDailyQuestRecord dailyQuestInfo = SGConfigManager.configDailyQuest.GetQuestByID(item.Key);
            DailyQuestItem go = CreateItem();
            go.SetData(dailyQuestInfo.icon, dailyQuestInfo.id, dailyQuestInfo.title, dailyQuestInfo.describe, dailyQuestInfo.target);
            go.gameObject.SetActive(true);
            QuestList.Add(go);
        }
    }

    public DailyQuestItem CreateItem()
    {
        GameObject newObj = Instantiate(PrefabObj);
        // SetParent keeps the world transform by default, so the local scale is reset to one
        // afterwards.
        newObj.transform.SetParent(ContentObj.transform);
        newObj.transform.localScale = Vector3.one;
        return newObj.GetComponent<DailyQuestItem>();
    }
}
