/*
 * Holds effect definitions with a duration, a buff flag and separate icons for weapon items and
 * for passive, special and support skills. Effects are indexed by integer id.
 */
using UnityEngine;

public class ConfigEffectRecord
{
        public  int id ;
        public  string name ;
        public  string description ;
        public  float duration ;
        public  bool isBuff;
        public  string iconWeaponItem ;
        public  string iconPassiveSkill ;
        public  string iconSpecialSkill ;
        public  string iconSupportSkill ;

}

public class ConfigEffect : SGConfigDataTable<ConfigEffectRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Fetches an effect through the id index built in RebuildIndex.
        /// </summary>
        public ConfigEffectRecord GetInfoEffectByID (int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
