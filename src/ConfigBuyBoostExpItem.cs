/*
 * Holds experience-boost offers with the same fields as the coin-boost table. The offers are
 * indexed and looked up by integer id.
 */
using UnityEngine;

public class ConfigBuyBoostExpItemRecord
{
        public  int id ;
        public  string title ;
        public  int duration ;
        public  int price ;
        public  float rate ;
        public  string note ;
        public  bool isSell;

}

public class ConfigBuyBoostExpItem : SGConfigDataTable<ConfigBuyBoostExpItemRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the offer through the "id" key that RebuildIndex indexes.
        /// </summary>
        public ConfigBuyBoostExpItemRecord GetConfigByID(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
