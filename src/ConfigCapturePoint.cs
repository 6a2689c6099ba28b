/*
 * Holds capture-point timings per string id. The table only builds an index on id and has no
 * lookup method of its own.
 */
using UnityEngine;

public class ConfigCapturePointRecord
{
        public  string id ;
        public  float timeRequireCapture ;
        public  float timeStopCaptured ;
        public  float timeCountUp ;

}

public class ConfigCapturePoint : SGConfigDataTable<ConfigCapturePointRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("id") ;
        }
}
