/*
 * Reads the card names of a tutorial card pack from the balance properties, as an extension of the
 * card pack properties for the given pack type.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using MELROREN.CardPacks;

    [BalancePropertyClass("tutorialCardpack", false)]
    [BalancePropertyClassExtension(typeof(CardPackProperties))]
    public class TutorialCardPackProperties : CardPackProperties
    {
        private const string ContentKey = "content";

        public TutorialCardPackProperties(CardPackType cardPackType) : base(cardPackType)
        {
        }

        /// <summary>The names of the cards the pack holds.</summary>
        [BalanceProperty("content")]
        public List<string> Content
        {
            // The empty-list default is created anew on every read.
            get { return GetProperty(ContentKey, new List<string>()); }
        }
    }
}
