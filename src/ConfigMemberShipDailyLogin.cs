/*
 * Holds the gem and scrap amounts for membership daily logins, per integer id. Rows are indexed
 * and looked up by id.
 */
using UnityEngine;

public class ConfigMemberShipDailyLoginRecord
{
        public  int id ;
        public  int gem ;
        public  int scrap ;

}

public class ConfigMemberShipDailyLogin : SGConfigDataTable<ConfigMemberShipDailyLoginRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Uses the id key indexed in RebuildIndex.
        /// </summary>
        public ConfigMemberShipDailyLoginRecord GetConfigByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
