/*
 * Holds player skill definitions with max points, a value string, required upgraded points, tier,
 * type and unit. Skills are indexed and looked up by integer id.
 */
using UnityEngine;

public class ConfigPlayerSkillRecord
{
        public  int id ;
        public  string name ;
        public  string describe ;
        public  int maxPoint ;
        public  string value ;
        public  int requireUpgradedPoint ;
        public  int tier ;
        public  int skillType ;
        public  string unit ;

}

public class ConfigPlayerSkill : SGConfigDataTable<ConfigPlayerSkillRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Matches the id key built in RebuildIndex.
        /// </summary>
        public ConfigPlayerSkillRecord GetSkillByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
}
