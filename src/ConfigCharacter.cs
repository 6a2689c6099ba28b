/*
 * Loads character rows and keeps them in two orders after each index rebuild. A separate copy is
 * sorted by id, and the table's own Records list is sorted by levelUnlock. Single lookups go
 * through the id index. GetAllChars returns the list in levelUnlock order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigCharacterRecord
{
        public  int id ;
        public  int levelUnlock ;
        public  string characterName ;
        public  string characterIcon ;
        public  string carName ;
        public  string carIcon ;
        public  int groupSkinID ;
        public  string carPlayerPrefab ;
        public  string carGaragePrefab ;
        public  string carPosition ;
        public  string charClass ;
        public  string specialSkillIcon ;
        public  string specialSkillName ;
        public  string specialSkillDesc ;
        public  string passiveSkillIcon ;
        public  string passiveSkillName ;
        public  string passiveSkillDesc ;
        public  int handling ;
        public  int speed ;
        public  int armor ;
        public  int specialPowers ;
        public  string classSkill ;

}

public class ConfigCharacter : SGConfigDataTable<ConfigCharacterRecord>
{
        // Sort by CharID
        public List<ConfigCharacterRecord> recordsSortByID = new List<ConfigCharacterRecord>();

        /// <summary>
        /// Builds the id index before Records is reordered. It then fills recordsSortByID and sorts
        /// both lists in place with a pairwise exchange sort, which swaps whenever an earlier
        /// element is larger than a later one.
        /// </summary>
        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;

                // Sort records by CharID
                recordsSortByID.Clear();
                // The list was just cleared, so a repeated rebuild starts empty instead of
                // appending duplicates. It receives the same record objects as Records, not
                // copies.
                for (int i = 0; i < Records.Count; ++i)
                {
                        recordsSortByID.Add(Records[i]);
                }

                // Sorts by id in ascending order.
                for (int i = 0; i < recordsSortByID.Count - 1; ++i)
                {
                        for (int j = i + 1; j < recordsSortByID.Count; ++j)
                        {
                                if (recordsSortByID[i].id > recordsSortByID[j].id)
                                {
                                        ConfigCharacterRecord temp = recordsSortByID[i];
                                        recordsSortByID[i] = recordsSortByID[j];
                                        recordsSortByID[j] = temp;
                                }
                        }
                }

                // Sort records by levelUnlock
                for (int i = 0; i < Records.Count - 1; ++i)
                {
                        for (int j = i + 1; j < Records.Count; ++j)
                        {
                                // Reorders Records itself, so every reader of Records, GetAllChars
                                // included, sees levelUnlock order after a rebuild. Ties can
                                // change their relative order: values 2 (A), 2 (B), 1 (C) end up
                                // as C, B, A.
                                if (Records[i].levelUnlock > Records[j].levelUnlock)
                                {
                                        ConfigCharacterRecord temp = Records[i];
                                        Records[i] = Records[j];
                                        Records[j] = temp;
                                }
                        }
                }
        }

        public ConfigCharacterRecord GetCharByID(int id)

        {
                return this.GetRecordByIndex<int>("id", id) ;
        }
        /// <summary>
        /// Returns the Records list itself, so any change made through the returned list alters the
        /// table's rows.
        /// </summary>
        public List<ConfigCharacterRecord> GetAllChars()
        {
                return Records;
        }
}
