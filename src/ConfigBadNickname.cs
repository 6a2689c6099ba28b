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

        /// <summary>
        /// The message refusing a nickname (an empty one, or one holding a word, in any case), or null
        /// for one that can be taken.
        /// </summary>
        public string CheckNickname(string nickname)
        {
                if (string.IsNullOrEmpty(nickname))
                {
                        return "Please enter a nickname!";
                }
                foreach (ConfigBadNicknameRecord record in Records)
                {
                        if (nickname.IndexOf(record.word, System.StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                                return "This nickname is not allowed!";
                        }
                }
                return null;
        }
}
