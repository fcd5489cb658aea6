/*
 * Reads the tuning values of a battle from the "battle" balance group: the starting energy, the
 * energy gained each second, the wait before play opens, and how long a battle lasts.
 */
namespace MELROREN.Properties
{
    [BalancePropertyClass("battle", true)]
    public class BattleProperties : BaseProperties
    {
        private const string EnergyStartingValueKey = "energyStartingValue";
        private const string EnergyGainPerSecondKey = "energyGainPerSecond";
        private const string PrePlayTimeSecondsKey = "prePlayTimeSeconds";
        private const string BattleDurationSecondsKey = "battleDurationSeconds";

        public BattleProperties() : base("battle")
        {
        }

        [BalanceProperty("energyStartingValue")]
        public float EnergyStartingValue
        {
            // Each getter passes 0f as its fallback, so an absent key yields zero energy or a
            // zero-length phase.
            get { return GetProperty(EnergyStartingValueKey, 0f); }
        }

        [BalanceProperty("energyGainPerSecond")]
        public float EnergyGainPerSecond
        {
            get { return GetProperty(EnergyGainPerSecondKey, 0f); }
        }

        [BalanceProperty("prePlayTimeSeconds")]
        public float PrePlayTimeInSeconds
        {
            get { return GetProperty(PrePlayTimeSecondsKey, 0f); }
        }

        [BalanceProperty("battleDurationSeconds")]
        public float BattleDurationInSeconds
        {
            get { return GetProperty(BattleDurationSecondsKey, 0f); }
        }
    }
}
