/*
 * Holds item rows with prefabs, a support flag and effect amounts. Items are indexed and fetched
 * by integer id.
 */
using UnityEngine;

public class ConfigItemRecord
{
        public  int id ;
        public  string itemName ;
        public  string itemPrefab ;
        public  string gunPrefab ;
        public  bool isSupportItem;
        /// <summary>
        /// Field initializers give every new record the values 10, 100, 0.25, 4 and 5 until
        /// something assigns these fields.
        /// </summary>
        public  int hpRestore = 10;
        public  int armorGauge = 100;
        public  float highDamage = 0.25f;
        public  int amount = 4;
        public  float duration = 5;

}

public class ConfigItem : SGConfigDataTable<ConfigItemRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        public ConfigItemRecord GetItemById(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
