namespace MELROREN.Properties
{
    /// <summary>How an AI opponent plays: its delays (battle seconds) and its use of the signature card.</summary>
    [BalancePropertyClass("ai", false)]
    public class AIProperties : BaseProperties
    {
        private const string MinReactionTimeKey = "minReactionTime";
        private const string MaxReactionTimeKey = "maxReactionTime";
        private const string MinSwipeTimeKey = "minSwipeTime";
        private const string MaxSwipeTimeKey = "maxSwipeTime";
        private const string SignatureCardPlayChanceKey = "signatureCardPlayChance";

        public AIProperties(string baseKey) : base(baseKey)
        {
        }

        /// <summary>Delay before the AI decides on a card.</summary>
        [BalanceProperty("minReactionTime")]
        public float MinReactionTime
        {
            get { return GetProperty(MinReactionTimeKey, 0f); }
        }

        [BalanceProperty("maxReactionTime")]
        public float MaxReactionTime
        {
            get { return GetProperty(MaxReactionTimeKey, 0f); }
        }

        /// <summary>Delay between deciding on a card and playing it.</summary>
        [BalanceProperty("minSwipeTime")]
        public float MinSwipeTime
        {
            get { return GetProperty(MinSwipeTimeKey, 0f); }
        }

        [BalanceProperty("maxSwipeTime")]
        public float MaxSwipeTime
        {
            get { return GetProperty(MaxSwipeTimeKey, 0f); }
        }

        /// <summary>The chance (0..1) that the AI, once it drew the territory's signature card, plays only that card.</summary>
        [BalanceProperty("signatureCardPlayChance")]
        public float SignatureCardPlayChance
        {
            get { return GetProperty(SignatureCardPlayChanceKey, 0f); }
        }
    }

    [BalancePropertyClass("ai", true)]
    public class AIPropertiesRegular : AIProperties
    {
        public AIPropertiesRegular() : base("ai")
        {
        }
    }
}
