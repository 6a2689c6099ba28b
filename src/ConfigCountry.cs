/*
 * Holds country rows, each with a name and icon. Rows are indexed and found by their string code.
 */
using UnityEngine;

public class ConfigCountryRecord
{
        public  string code ;
        public  string countryName ;
        public  string icon ;

}

public class ConfigCountry : SGConfigDataTable<ConfigCountryRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("code") ;
        }

        /// <summary>
        /// Matches the parameter called name against the code field, not against countryName.
        /// </summary>
        public ConfigCountryRecord GetConfigByCodeCountry(string name)
        {
                return this.GetRecordByIndex<string>("code", name) ;
        }
}
