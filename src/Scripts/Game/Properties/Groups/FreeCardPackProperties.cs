/*
 * Configures the free card pack over the shared card pack properties and exposes its timed unlock
 * period. timedHours is read as a float and converted, so 2.5 becomes 2 hours 30 minutes.
 */
namespace MELROREN.Properties
{
    using System;
    using JetBrains.Annotations;
    using MELROREN.CardPacks;

    [PublicAPI]
    [BalancePropertyClass("freeCardpack", false)]
    [BalancePropertyClassExtension(typeof(CardPackProperties))]
    public class FreeCardPackProperties : CardPackProperties
    {
        private const string TimedHoursKey = "timedHours";

        public FreeCardPackProperties() : base(CardPackType.Free)
        {
        }

        [BalanceProperty("timedHours", ParseType = typeof(float))]
        public TimeSpan FreePackUnlockTime
        {
            get { return TimeSpan.FromHours(GetProperty(TimedHoursKey, 0f)); }
        }
    }
}
