/*
 * Maps a level to the scrap amounts for common, rare and epic chips. The table indexes its rows on
 * the level field.
 */
using System;
using UnityEngine;

public class ConfigBreakChipRecord
{
        public  int level ;
        public  int scrapCommon ;
        public  int scrapRare ;
        public  int scrapEpic ;

}

public class ConfigBreakChip : SGConfigDataTable<ConfigBreakChipRecord>
{
        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("level") ;
        }

        public ConfigBreakChipRecord GetConfigByLevel(int level)
        {
                // Clamps the level to the range 0 to the record count. With 10 rows, level 15
                // looks up 10 and level -3 looks up 0.
                level = Mathf.Clamp (level, 0, this.Records.Count);

                return this.GetRecordByIndex<int>("level", level) ;
        }
}
