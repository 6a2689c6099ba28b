/*
 * Describes chips whose ids fall into common, rare and epic bands, with each band served by its
 * own table in SGConfigManager. A chip record can compute its attribute values for a level. It
 * scales each semicolon-separated base value by a growth percentage from the chip attribute table,
 * chosen by the chip's rarity. The ConfigChip table indexes rows by id and offers static checks on
 * id bands.
 */
using System;
using UnityEngine;

public class ConfigChipRecord
{
        public int id;
        public string name;
        public int requiredLevel;
        public int rarity;
        public string idAttribute;
        public string baseValue;
        public int type;
        public int chipClass;

        /// <summary>
        /// Returns baseValue unchanged below level 2. Otherwise it walks baseValue and idAttribute
        /// in parallel, both split on ';', and builds a ';'-joined string of scaled values with two
        /// decimals. idAttribute needs at least as many entries as baseValue.
        /// </summary>
        public string GetChipValueByLevel(int level)
        {
                string chipValue = String.Empty ;

                if (level >= 2)
                {
                        string[] listBaseValue = baseValue.Split(';');
                        string[] listIDAttribute = idAttribute.Split(';');
                        for (int i = 0; i < listBaseValue.Length; i++)
                        {
                                int idAttri = 0;
                                // If the attribute id cannot be parsed, idAttri stays 0 and falls
                                // to the warning branch, so that entry is dropped.
                                int.TryParse(listIDAttribute[i], out idAttri);

                                if (idAttri != 0)
                                {
                                        ConfigChipAttributeRecord record = SGConfigManager.configChipAttribute.GetChipByID(idAttri);

                                        if (record != null)
                                        {
                                                float val = 0;
                                                float.TryParse(listBaseValue[i], out val);

                                                // A base value that is zero or cannot be parsed is
                                                // skipped with a warning and adds no text.
                                                if (val != 0)
                                                {
                                                        // Rarity 2 uses the rare growth percent, 3 uses the
                                                        // epic one, and any other value uses the common one.
                                                        // For example, base 10 with rare growth 5 at level 3
                                                        // gives 10 + |10 × 0.05 × 2| = 11, written as
                                                        // "11.00". Because of Abs, a base of -10 with the
                                                        // same numbers becomes -9.
                                                        switch (rarity)
                                                        {
                                                        case 2:
                                                                val += Mathf.Abs((val * (record.growthPercentRare / 100.0f))  * (level - 1));
                                                                break;
                                                        case 3:
                                                                val += Mathf.Abs((val * (record.growthPercentEpic / 100.0f)) * (level - 1));

                                                                break;
                                                        default:
                                                                val += Mathf.Abs((val * (record.growthPercentCommon / 100.0f))  * (level - 1));
                                                                break;
                                                        }

                                                        // Each appended value except the one at the last
                                                        // index is followed by ';'. Skipped entries add
                                                        // nothing.
                                                        chipValue += i != listBaseValue.Length - 1 ? val.ToString("0.00") + ";" : val.ToString("0.00");
                                                }
                                                else
                                                {
                                                        Debug.LogWarningFormat("Something went wrong in baseValue [idChip = {0}]", id);
                                                }
                                        }
                                        else
                                        {
                                                Debug.LogErrorFormat("Error ConfigChipAttribute ID = {0}", idAttri);
                                        }
                                }
                                else
                                {
                                        Debug.LogWarningFormat("Something went wrong in idAttribute [idChip = {0}]", id);
                                }
                        }
                }
                else
                {
                        return baseValue;
                }

                return chipValue;
        }

        /// <summary>
        /// First writes the argument into this record's own id. It then picks a table by id /
        /// 100000: 2 goes to the rare table, 3 to the epic table and anything else to the common
        /// table. For example, 215000 / 100000 is 2, so the rare table is searched.
        /// </summary>
        public ConfigChipRecord GetChipRecordByID(int id)
        {
                this.id = id;
                switch (id / 100000)
                {
                case 2:
                        return SGConfigManager.configChipRare.GetChipByID(id);

                case 3:
                        return SGConfigManager.configChipEpic.GetChipByID(id);

                default:
                        return SGConfigManager.configChipCommon.GetChipByID(id);
                }
        }
}

public class ConfigChip : SGConfigDataTable<ConfigChipRecord>
{
        /// <summary>
        /// Common ids run from 100000 up to, but not including, 200000. Rare ids run from 200000 to
        /// 299999. Any id of 300000 or more counts as epic.
        /// </summary>
        public const int RANGE_ID_COMMON_CHIP = 100000;
        public const int RANGE_ID_RARE_CHIP = 200000;
        public const int RANGE_ID_EPIC_CHIP = 300000;

        protected override void RebuildIndex()
        {

                this.RebuildIndexByField<int>("id") ;
        }

        public ConfigChipRecord GetChipByID(int id)
        {
                return this.GetRecordByIndex<int>("id", id) ;
        }

        public static bool isCommonChip(int id)
        {
                return id >= RANGE_ID_COMMON_CHIP && id < RANGE_ID_RARE_CHIP;
        }

        public static bool isRareChip(int id)
        {
                return id >= RANGE_ID_RARE_CHIP && id < RANGE_ID_EPIC_CHIP;
        }

        public static bool isEpicChip(int id)
        {
                return id >= RANGE_ID_EPIC_CHIP;
        }
}
