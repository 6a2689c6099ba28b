/*
 * Holds the names of the engine-on, engine-off and drift sounds for each car, indexed on idCar.
 */
using UnityEngine;

public class ConfigCarSoundRecord
{
        public  int idCar ;
        public  string soundEngineOn ;
        public  string soundEngineOff ;
        public  string soundDrift ;

}

public class ConfigCarSound : SGConfigDataTable<ConfigCarSoundRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("idCar") ;
        }

        /// <summary>
        /// Matches the argument against idCar, the key that RebuildIndex indexes.
        /// </summary>
        public ConfigCarSoundRecord GetCarSoundByID(int id)

        {
                return this.GetRecordByIndex<int>("idCar", id) ;
        }
}
