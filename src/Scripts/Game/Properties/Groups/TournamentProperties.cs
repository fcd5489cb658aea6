namespace MELROREN.Properties
{
    using System.Collections.Generic;

    [BalancePropertyClass("tournament", true)]
    public class TournamentProperties : BaseProperties
    {
        private const string UnlockLevelKey = "unlockLevel";
        private const string DeckPowerLevelsKey = "deckPowerLevels";
        private const string DeckPowerKeysKey = "deckPowerKeys";

        public TournamentProperties() : base("tournament")
        {
        }

        /// <summary>The player level from which tournaments open.</summary>
        [BalanceProperty("unlockLevel")]
        public int UnlockLevel
        {
            get { return GetProperty(UnlockLevelKey, 1); }
        }

        /// <summary>
        /// The localization key that describes a deck of this power: the key (of deckPowerKeys) at the last of the
        /// ascending deckPowerLevels that the power reaches; the first key below the first level.
        /// </summary>
        [BalanceProperty("deckPowerLevels", ParseType = typeof(List<int>))]
        [BalanceProperty("deckPowerKeys", ParseType = typeof(List<string>))]
        public string GetKeyForDeckPower(int power)
        {
            List<int> levels = GetProperty(DeckPowerLevelsKey, new List<int>());
            List<string> keys = GetProperty(DeckPowerKeysKey, new List<string>());
            int index = 0;
            while (index + 1 < levels.Count && index + 1 < keys.Count && power >= levels[index + 1])
            {
                index++;
            }

            return index < keys.Count ? keys[index] : string.Empty;
        }
    }
}
