/*
 * Holds the experience required and the total skill points for each level, indexed by lv.
 */
using System;
using UnityEngine;

public class ConfigLevelRecord
{
        public  int lv ;
        public  int expRequired ;
        public  int totalSkillPoint ;

}

public class ConfigLevel : SGConfigDataTable<ConfigLevelRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("lv") ;
        }

        public ConfigLevelRecord GetLevelInfo(int lv)
        {
                // Cuts levels above the row count down to it. With 50 rows, lv 60 looks up lv 50.
                if (lv > this.Records.Count)
                {
                        lv = this.Records.Count;
                }
                return this.GetRecordByIndex<int>("lv", lv) ;
        }
}
