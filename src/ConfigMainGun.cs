/*
 * Holds main gun settings per id: bullet, muzzle and overheat cooldowns, fire time, speed, kinetic
 * damage and a damage percentage.
 */
using UnityEngine;

public class ConfigMainGunRecord
{
        public  int id ;
        public  string name ;
        public  float timeBulletCooldown ;
        public  float timeMuzzleCooldown ;
        public  float timeCooldownOverHeat ;
        public  float timeFire ;
        public  float speed ;
        public  int kineticDamage ;
        public  float percentDamage ;

}

public class ConfigMainGun : SGConfigDataTable<ConfigMainGunRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        /// <summary>
        /// Matches the argument against the record's id field, the key indexed in RebuildIndex.
        /// </summary>
        public ConfigMainGunRecord GetGunByCarID(int _id)

        {
                return this.GetRecordByIndex<int>("id", _id) ;
        }
}
