/*
 * Holds car purchase rows with gem and coin costs and an owned flag. Rows are indexed and looked
 * up by integer id.
 */
using UnityEngine;

public class ConfigPurchaseCarRecord
{
        public  int id ;
        public  string name ;
        public  int gemCost ;
        public  int coinCost ;
        public  bool isOwned;

}

public class ConfigPurchaseCar : SGConfigDataTable<ConfigPurchaseCarRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Matches on the id index built in RebuildIndex.
        /// </summary>
        public ConfigPurchaseCarRecord GetConfigPurchaseCarByID (int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
