/*
 * Holds chip attribute rows indexed by id. Each row carries per-rarity growth percentages, which
 * ConfigChipRecord.GetChipValueByLevel divides by 100 and multiplies by level minus one.
 */
using UnityEngine;

public class ConfigChipAttributeRecord
{
        public int id;
        public string name;
        public string pros;
        public string cons;
        public string carUse;
        public int carClass;
        public int group;
        public float growthPercentCommon;
        public float growthPercentRare;
        public float growthPercentEpic;

}

public class ConfigChipAttribute : SGConfigDataTable<ConfigChipAttributeRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the attribute through the id key indexed in RebuildIndex.
        /// </summary>
        public ConfigChipAttributeRecord GetChipByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
