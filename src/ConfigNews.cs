/*
 * Holds news entries with a title and content. Entries are indexed and looked up by integer id.
 */
using UnityEngine;

public class ConfigNewsRecord
{
        public  int id ;
        public  string title ;
        public  string content ;

}

public class ConfigNews : SGConfigDataTable<ConfigNewsRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Matches against the id key from RebuildIndex.
        /// </summary>
        public ConfigNewsRecord GetConfigByID(int _id)
        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
