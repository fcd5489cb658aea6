/*
 * Reads per-feature on/off switches from the features group. Each switch is an optional string
 * that counts as enabled only when it equals "on", checked through IsFeatureEnabled.
 */
namespace MELROREN.Properties
{
    using JetBrains.Annotations;
    using UnityEngine;

    [BalancePropertyClass("features", true)]
    public class FeatureProperties : BaseProperties
    {
        private const string PvpTabKey = "pvpTab";
        private const string GlobalFeedKey = "globalFeed";
        private const string EnduranceKey = "endurance";

        public FeatureProperties() : base("features")
        {
        }

        [BalanceProperty("pvpTab", ParseType = typeof(string))]
        public bool IsTournamentEnabled
        {
            get
            {
                // A disabled tournament feature is not blocked: the raw value is logged as an
                // error, and false is still returned.
                bool result = IsFeatureEnabled(PvpTabKey);
                if (!result)
                {
                    Debug.LogErrorFormat("Tournaments are turned off for this user! This shouldn't be happening. Value in the properties is {0}",
                        GetOptionalProperty<string>(PvpTabKey, null));
                }
                return result;
            }
        }

        [BalanceProperty("globalFeed", ParseType = typeof(string))]
        public bool IsGlobalFeedEnabled
        {
            get { return false; }
        }

        [BalanceProperty("endurance", ParseType = typeof(string))]
        public bool IsEnduranceModeEnabled
        {
            get { return IsFeatureEnabled(EnduranceKey); }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "On" and a missing key (null) both mean
        /// disabled.
        /// </summary>
        private bool IsFeatureEnabled(string key)
        {
            return GetOptionalProperty<string>(key, null) == "on";
        }
    }
}
