namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using UnityEngine;

    [BalancePropertyClass("campaign", true)]
    public class CampaignProperties : BaseProperties
    {
        private const string TerritoryCountKey = "territoryCount";
        private const string CheckpointCountsKey = "checkpointCounts";
        private const string SignatureCardsKey = "signatureCards";
        private const string GoodyCoinMinPercentageKey = "goodyCoinMinPercentage";
        private const string GoodyCoinMaxPercentageKey = "goodyCoinMaxPercentage";

        public CampaignProperties() : base("campaign")
        {
        }

        [BalanceProperty("territoryCount")]
        public int TerritoryCount
        {
            get { return GetProperty(TerritoryCountKey, 0); }
        }

        /// <summary>The share of a checkpoint's coin reward that a goody adds, at least.</summary>
        [BalanceProperty("goodyCoinMinPercentage")]
        public float GoodyCoinMinPercentage
        {
            get { return GetProperty(GoodyCoinMinPercentageKey, 0f); }
        }

        [BalanceProperty("goodyCoinMaxPercentage")]
        public float GoodyCoinMaxPercentage
        {
            get { return GetProperty(GoodyCoinMaxPercentageKey, 0f); }
        }

        [BalanceProperty("checkpointCounts", ParseType = typeof(List<int>))]
        public int GetCheckpointCountInTerritory(int territoryIndex)
        {
            return GetAt(CheckpointCountsKey, territoryIndex, 0);
        }

        /// <summary>The card that the opponents of the territory play first.</summary>
        [BalanceProperty("signatureCards", ParseType = typeof(List<string>))]
        public string GetSignatureCardInTerritory(int territoryIndex)
        {
            return GetAt(SignatureCardsKey, territoryIndex, string.Empty);
        }

        private T GetAt<T>(string key, int territoryIndex, T defaultValue)
        {
            List<T> values = GetProperty(key, new List<T>());
            if (territoryIndex < 0 || territoryIndex >= values.Count)
            {
                Debug.LogErrorFormat("Can't get {0}.{1} of territory {2}: only {3} are defined.", BaseKey, key, territoryIndex, values.Count);
                return defaultValue;
            }

            return values[territoryIndex];
        }
    }
}
