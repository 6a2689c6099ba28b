/*
 * Holds name rows with fristName and lastName under integer ids. Rows are indexed and fetched by
 * id.
 */
using UnityEngine;

public class ConfigNameRecord
{
        public  int id ;
        public  string fristName ;
        public  string lastName ;

}

public class ConfigName : SGConfigDataTable<ConfigNameRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Looks up the row through the id index.
        /// </summary>
        public ConfigNameRecord GetConfigByID(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
