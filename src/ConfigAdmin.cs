using UnityEngine;

public class ConfigAdminRecord
{
        public  int id ;
        public  string userID ;

}

/// <summary>
/// User ids whose nickname is shown as an admin's, indexed by userID.
/// </summary>
public class ConfigAdmin : SGConfigDataTable<ConfigAdminRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<string>("userID") ;
        }

        public bool isUserAdmin(string userID)
        {
                return this.GetRecordByIndex<string>("userID", userID) != null ;
        }
}
