/*
 * Holds coin-boost offers, each with a duration, price, rate, note and sale flag. The offers are
 * indexed and looked up by integer id.
 */
using UnityEngine;

public class ConfigBuyBoostCoinItemRecord
{
        public  int id ;
        public  string title ;
        public  int duration ;
        public  int price ;
        public  float rate ;
        public  string note ;
        public  bool isSell;

}

public class ConfigBuyBoostCoinItem : SGConfigDataTable<ConfigBuyBoostCoinItemRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the offer through the same "id" key that RebuildIndex indexes.
        /// </summary>
        public ConfigBuyBoostCoinItemRecord GetConfigByID(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
