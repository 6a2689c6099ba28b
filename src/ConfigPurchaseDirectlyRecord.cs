/*
 * Plain data row of a gem cost with coin, scrap and skin shard amounts.
 */
using UnityEngine;

public class ConfigPurchaseDirectlyRecord
{
        public  int gemCost ;
        public  int coin ;
        public  int scrap ;
        public  int skinShard ;

}
