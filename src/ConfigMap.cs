/*
 * Holds map rows with a title, an icon and separate scene names for online and offline play. Maps
 * are indexed by integer id.
 */
using UnityEngine;

public class ConfigMapRecord
{
        public  int id ;
        public  string titleName ;
        public  string iconName ;
        public  string sceneNameOnline ;
        public  string sceneNameOffline ;

}

public class ConfigMap : SGConfigDataTable<ConfigMapRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Fetches the map through the id index.
        /// </summary>
        public ConfigMapRecord GetMapByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
