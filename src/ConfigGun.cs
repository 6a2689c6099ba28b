/*
 * Holds weapon definitions covering prefabs, ammo, cooldowns, speed, three kinds of damage, impact
 * settings and a grenade flag. Rows are indexed and looked up by their string name rather than the
 * integer id.
 */
using UnityEngine;

public class ConfigGunRecord
{
        public  int id ;
        public  string name ;
        public  string description ;
        public  string iconName ;
        public  string gunPrefab ;
        public  string bulletPrefab ;
        public  int maxAmmo ;
        public  float timeBulletCooldown ;
        public  float timeMuzzleCooldown ;
        public  float speed ;
        public  int kineticDamage ;
        public  int burningDamage ;
        public  int explosiveDamage ;
        public  int powerImpact ;
        public  float radiusImpact ;
        public  float upwardsModifier ;
        public  string followTarget ;
        public  bool isGrenadeType;

}

public class ConfigGun : SGConfigDataTable<ConfigGunRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("name") ;
        }

        /// <summary>
        /// Matches the name through the name index built in RebuildIndex. The id field plays no
        /// part in this lookup.
        /// </summary>
        public ConfigGunRecord GetGunByName(string name)
        {
                return this.GetRecordByIndex<string>("name", name) ;
        }
}
