/*
 * Maps an integer id to a match limit. Rows are indexed and looked up by id.
 */
using UnityEngine;

public class ConfigLimitMatchesRecord
{
        public  int id ;
        public  int limitMatches ;

}

public class ConfigLimitMatches : SGConfigDataTable<ConfigLimitMatchesRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the limit through the id index built in RebuildIndex.
        /// </summary>
        public ConfigLimitMatchesRecord GetLimitMatchesByID (int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
