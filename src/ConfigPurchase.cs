/*
 * Holds purchase products keyed by a string product id. Each product grants gems and coins, has a
 * bonus, and keeps its price as a string.
 */
using UnityEngine;

public class ConfigPurchaseRecord
{
        public  string productID ;
        public  string title ;
        public  string description ;
        public  string icon ;
        public  int gemPurchase ;
        public  int coinPurchase ;
        public  string price ;
        public float bonus;

}

public class ConfigPurchase : SGConfigDataTable<ConfigPurchaseRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("productID") ;
        }

        /// <summary>
        /// Looks up the productID key that RebuildIndex indexes.
        /// </summary>
        public ConfigPurchaseRecord GetConfigByProductID(string productID)
        {
                return this.GetRecordByIndex<string>("productID", productID) ;
        }
}
