/*
 * Holds coin packs, each with a title, description, icon, coin amount, price and bonus. The packs
 * are indexed and fetched by integer id.
 */
using UnityEngine;

public class ConfigBuyCoinRecord
{
        public  int id ;
        public  string title ;
        public  string description ;
        public  string icon ;
        public  int coin ;
        public  int price ;
        public  float bonus ;

}

public class ConfigBuyCoin : SGConfigDataTable<ConfigBuyCoinRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Uses the same "id" key as the index built in RebuildIndex.
        /// </summary>
        public ConfigBuyCoinRecord GetConfigByID(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
