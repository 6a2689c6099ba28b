/*
 * Maps an integer id to an emoticon's name and animation name. Rows are indexed and looked up by
 * id.
 */
using UnityEngine;

public class ConfigEmoticonRecord
{
        public  int id ;
        public  string name ;
        public  string animName ;

}

public class ConfigEmoticon : SGConfigDataTable<ConfigEmoticonRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }
        /// <summary>
        /// Uses the same id key as RebuildIndex.
        /// </summary>
        public ConfigEmoticonRecord GetEmoticonByID(int _id)
        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
