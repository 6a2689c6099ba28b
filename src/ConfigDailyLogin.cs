/*
 * Holds daily login rewards with coin, gem, scrap and loot box counts. Rewards are indexed and
 * fetched by integer id.
 */
using UnityEngine;

public class ConfigDailyLoginRecord
{
        public  int id ;
        public  int coin ;
        public  int gem ;
        public  int scrap ;
        public  int commonLootBox ;
        public  int rareLootBox ;

}

public class ConfigDailyLogin : SGConfigDataTable<ConfigDailyLoginRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Matches on the "id" key that RebuildIndex indexes.
        /// </summary>
        public ConfigDailyLoginRecord GetConfigByID(int id)

        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
