/*
 * Holds global match settings such as game and quit times, respawn and prepare timings, room sizes
 * and gem costs. The settings are read from the table's first row.
 */
using UnityEngine;

public class ConfigGameLogicRecord
{
        public int    GameTime ;
        public  int QuitTime ;
        public  float TimeRespawn ;
        public  float TimePrepare ;
        public  int MaxUserQuickRoom ;
        public  int MaxUserCustomRoom ;
        public  string costRespawnByGem ;
        public  int costBoostExpByGem ;
        public  int costBoostCoinByGem ;

}

public class ConfigGameLogic : SGConfigDataTable<ConfigGameLogicRecord>
{
        public ConfigGameLogicRecord record;
        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("GameTime") ;
                // Caches the first row as the settings, so the table must contain at least one row
                // when RebuildIndex runs.
                record = this.Records[0];
        }

}
