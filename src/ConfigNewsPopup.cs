/*
 * Holds news popups, each with an image, an action name and parameter, and an expiry date string.
 * Each index rebuild also recomputes listAvaiable: the popups whose expiry is still ahead of the
 * current UTC+7 time. That list is a snapshot and is not refreshed until the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ConfigNewsPopupRecord
{
        public int id;
        public string title;
        public string newsImage;
        public string actionName;
        public string actionParam;
        public string expiredDate;
}

public class ConfigNewsPopup : SGConfigDataTable<ConfigNewsPopupRecord>
{
        public List<ConfigNewsPopupRecord> listAvaiable = new List<ConfigNewsPopupRecord>();
        protected override void RebuildIndex()
        {
                this.RebuildIndexByField<int>("id");
                // Needs Records to be loaded first. A malformed expiredDate makes ParseExact
                // throw, which ends the rebuild at that point.
                listAvaiable = GetConfigsAvaiable();
        }

        public ConfigNewsPopupRecord GetConfigByID(int _id)
        {
                return this.GetRecordByIndex<int>("id", _id);
        }

        private List<ConfigNewsPopupRecord> GetConfigsAvaiable()
        {
                // Shifts the current UTC time by seven hours. At 10:00 UTC it becomes 17:00, so a
                // popup expiring at 16:00 the same day is left out.
                DateTime myUTCTime = DateTime.UtcNow;
                DateTime myGMT7time = myUTCTime.AddHours(7);
                List<ConfigNewsPopupRecord> arr = new List<ConfigNewsPopupRecord>();
                for (int i = 0; i < Records.Count; i++)
                {
                        // expiredDate must match day/month/year with 24-hour time and is parsed
                        // with the en-US culture.
                        DateTime t = DateTime.ParseExact(Records[i].expiredDate, "dd/MM/yyyy HH:mm:ss", new CultureInfo("en-US", true));
                        // Keeps a popup only while the shifted time is strictly before its expiry.
                        if (DateTime.Compare(myGMT7time, t) < 0)
                        {
                                arr.Add(Records[i]);
                        }
                }
                return arr;
        }
}
