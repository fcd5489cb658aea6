/*
 * Configures the feline card pack on top of the shared card pack properties. It lists its card
 * names under contents and declares each listed cat as a hidden string property. GetCardAmountAt
 * reads a per-battleground amount for one card.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using MELROREN.CardPacks;

    [PublicAPI]
    [BalancePropertyClass("felineCardpack", false)]
    [BalanceHiddenProperty("whiteTiger", typeof(string))]
    [BalanceHiddenProperty("blackPanther", typeof(string))]
    [BalanceHiddenProperty("cheetah", typeof(string))]
    [BalanceHiddenProperty("jaguar", typeof(string))]
    [BalanceHiddenProperty("leopard", typeof(string))]
    [BalanceHiddenProperty("tiger", typeof(string))]
    [BalancePropertyClassExtension(typeof(CardPackProperties))]
    [BalanceHiddenProperty("whiteLion", typeof(string))]
    [BalanceHiddenProperty("lynx", typeof(string))]
    public class FelineCardPackProperties : CardPackProperties
    {
        private const string ContentsKey = "contents";

        public FelineCardPackProperties() : base(CardPackType.Feline)
        {
        }

        [BalanceProperty("contents")]
        public List<string> Contents
        {
            get { return GetProperty<List<string>>(ContentsKey, new List<string>()); }
        }

        /// <summary>
        /// Looks up the card's key at the given battleground number as an optional int, with 0
        /// passed as the default.
        /// </summary>
        public int GetCardAmountAt(string card, int battlegroundNumber)
        {
            return GetOptionalPropertyAt<int>(battlegroundNumber, card, 0);
        }
    }
}
