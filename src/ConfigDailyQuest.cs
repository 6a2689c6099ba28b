/*
 * Holds daily quest definitions, each with a target, rarity and required level. Each quest also
 * lists reward amounts in coins, gems, scrap, skin craft, experience and loot boxes. Quests are
 * indexed and fetched by integer id.
 */
using UnityEngine;

public class ConfigDailyQuestRecord
{
        public  int id ;
        public  string title ;
        public  string describe ;
        public  string icon ;
        public  int target ;
        public  int rarity ;
        public  int levelRequired ;
        public  int rewardCoin ;
        public  int rewardGem ;
        public  int rewardScrap ;
        public  int rewardSkinCraft ;
        public  int rewardExp ;
        public  int rewardLootCommon ;
        public  int rewardLootLevel ;
        public  int rewardLootEpic ;

}

public class ConfigDailyQuest : SGConfigDataTable<ConfigDailyQuestRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the quest through the id key built in RebuildIndex.
        /// </summary>
        public ConfigDailyQuestRecord GetQuestByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
