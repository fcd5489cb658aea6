/*
 * Reads the campaign layout from the "campaign" balance group: the number of territories, the
 * checkpoint counts and signature cards stored as lists indexed by territory, and the minimum and
 * maximum share of coins that a goody adds.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;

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

        /// <summary>
        /// ParseType tells the reader to treat the stored value as a list of ints, because this
        /// member is a method returning a single element rather than the stored value.
        /// </summary>
        [BalanceProperty("checkpointCounts", ParseType = typeof(List<int>))]
        public int GetCheckpointCountInTerritory(int territoryIndex)
        {
            // The whole list is read on every call and then indexed. An index at or past its count
            // throws ArgumentOutOfRangeException, and so does any index when the key is missing
            // and the empty fallback is used.
            return GetProperty(CheckpointCountsKey, new List<int>())[territoryIndex];
        }

        /// <summary>The card that the opponents of the territory play first.</summary>
        [BalanceProperty("signatureCards", ParseType = typeof(List<string>))]
        public string GetSignatureCardInTerritory(int territoryIndex)
        {
            // Index 0 gives the first territory's card; the same bounds apply here as for the
            // checkpoint counts.
            return GetProperty(SignatureCardsKey, new List<string>())[territoryIndex];
        }
    }
}
