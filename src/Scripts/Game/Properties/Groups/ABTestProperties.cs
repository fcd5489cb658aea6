namespace MELROREN.Properties
{
    /// <summary>The split-test groups this player is in.</summary>
    [BalancePropertyClass("abtest", true)]
    public class ABTestProperties : BaseProperties
    {
        private const string CardPackDiscountGroupKey = "cardPackDiscountGroup";
        private const string TimedCardPackDiscountDurationKey = "timedCardPackDiscountDuration";

        public ABTestProperties() : base("abtest")
        {
        }

        /// <summary>"A", "B" or "C".</summary>
        [BalanceProperty("cardPackDiscountGroup")]
        public string CardPackDiscountGroup
        {
            get { return GetProperty(CardPackDiscountGroupKey, "A"); }
        }

        /// <summary>How long timed card pack discounts last, in hours.</summary>
        [BalanceProperty("timedCardPackDiscountDuration")]
        public int TimedCardPackDiscountDuration
        {
            get { return GetProperty(TimedCardPackDiscountDurationKey, 0); }
        }
    }
}
