/*
 * Holds membership products keyed by a string product id. Each product lists match and daily
 * boosts, bundled currencies and loot boxes, an expiry time and a price stored as a string.
 */
using UnityEngine;

public class ConfigMemberShipRecord
{
        public  int stt ;
        public  string productID ;
        public  string title ;
        public  string description ;
        public  string icon ;
        public  int matchExpBoost ;
        public  int matchCoinBoost ;
        public  int dayExpBoost ;
        public  int dayCoinBoost ;
        public  int gem ;
        public  int coin ;
        public  int skinShard ;
        public  int scrap ;
        public  int lootLevelUp ;
        public  int lootCommon ;
        public  int lootRare ;
        public  int timeExpired ;
        public  string price ;

}

public class ConfigMemberShip : SGConfigDataTable<ConfigMemberShipRecord>
{

        protected override void RebuildIndex()
        {

                // Builds the index on productID, not stt, so lookups go by the product string.
                this.RebuildIndexByField<string>("productID") ;
        }

        /// <summary>
        /// Matches productID against the key registered in RebuildIndex.
        /// </summary>
        public ConfigMemberShipRecord GetConfigByProductID(string productID)
        {
                return this.GetRecordByIndex<string>("productID", productID) ;
        }
}
