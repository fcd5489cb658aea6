/*
 * Reads game-wide settings: whether campaign card packs include all unlocked battlegrounds, and a
 * table of lock dates per version. The lock dates are stored as one flat string list and rebuilt
 * into a dictionary on every access.
 */
namespace MELROREN.Properties
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("game", true)]
    public class GameProperties : BaseProperties
    {
        private const string CampaignCardpackIncludeAllUnlockedBattlegroundsKey = "campaignCardpackIncludeAllUnlockedBattlegrounds";
        private const string VersionLockDatesKey = "versionLockDates";

        public GameProperties() : base("game")
        {
        }

        [BalanceProperty("campaignCardpackIncludeAllUnlockedBattlegrounds")]
        public bool IncludeAllUnlockedBattlegrounds
        {
            get { return GetProperty(CampaignCardpackIncludeAllUnlockedBattlegroundsKey, false); }
        }

        [BalanceProperty("versionLockDates", ParseType = typeof(List<string>))]
        public Dictionary<string, DateTime> VersionLockDates
        {
            get
            {
                var result = new Dictionary<string, DateTime>();

                var versionLockDatesList = GetProperty(VersionLockDatesKey, new List<string>());
                // The list alternates version and date, so entries are read in pairs and the index
                // advances by two: first indices 0 and 1, then 2 and 3, and so on.
                for (int i = 0; i < versionLockDatesList.Count; i += 2)
                {
                    string version = versionLockDatesList[i];
                    string lockDateString = versionLockDatesList[i + 1];

                    // The date has no time zone, so it is taken as UTC and kept as UTC.
                    // Surrounding spaces are tolerated.
                    const DateTimeStyles dateTimeStyles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal |
                                                          DateTimeStyles.AllowWhiteSpaces;

                    DateTime lockDate;
                    // The format is day/month/four-digit year, then the hour without a leading
                    // zero and two-digit minutes, in the invariant culture. A pair that fails to
                    // parse is logged and skipped while the rest still load.
                    if (!DateTime.TryParseExact(lockDateString, "dd/MM/yyyy H:mm", System.Globalization.CultureInfo.InvariantCulture, dateTimeStyles,
                            out lockDate))
                    {
                        Debug.LogErrorFormat(
                            "[GameProperties] Unable to parse a lock date: \"{0}\". Ignoring lock date for version {1}.", lockDateString,
                            version);
                        continue;
                    }

                    result.Add(version, lockDate);
                }

                return result;
            }
        }
    }
}
