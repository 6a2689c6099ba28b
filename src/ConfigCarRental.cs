/*
 * Holds rental offers keyed by a string product id. Each offer has display text, an icon, a rental
 * time and a price kept as a string.
 */
using UnityEngine;

public class ConfigCarRentalRecord
{
        public  string productID ;
        public  string title ;
        public  string description ;
        public  string icon ;
        public  int rentalTime ;
        public  string price ;

}

public class ConfigCarRental : SGConfigDataTable<ConfigCarRentalRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("productID") ;
        }

        /// <summary>
        /// Matches on productID, the same key that RebuildIndex indexes.
        /// </summary>
        public ConfigCarRentalRecord GetConfigByProductID(string productID)
        {
                return this.GetRecordByIndex<string>("productID", productID) ;
        }
}
