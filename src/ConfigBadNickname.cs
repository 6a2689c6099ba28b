using UnityEngine;

public class ConfigBadNicknameRecord
{
        public  int id ;
        public  string word ;

}

/// <summary>
/// Words not allowed in a nickname, indexed by id.
/// </summary>
public class ConfigBadNickname : SGConfigDataTable<ConfigBadNicknameRecord>
{

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }
}
