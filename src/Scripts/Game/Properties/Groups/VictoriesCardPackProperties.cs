/*
 * Reads from the balance properties how many won battles earn the victories card pack; the pack
 * type is fixed, so no constructor argument is needed.
 */
namespace MELROREN.Properties
{
    using MELROREN.CardPacks;

    [BalancePropertyClass("victoriesCardpack", false)]
    [BalancePropertyClassExtension(typeof(CardPackProperties))]
    public class VictoriesCardPackProperties : CardPackProperties
    {
        private const string VictoriesCountKey = "victoriesCount";

        public VictoriesCardPackProperties() : base(CardPackType.Victories)
        {
        }

        /// <summary>How many battles the player wins to earn the victories pack.</summary>
        [BalanceProperty("victoriesCount")]
        public long VictoriesCount
        {
            // The 0L default makes GetProperty read the value as a long rather than an int.
            get { return GetProperty(VictoriesCountKey, 0L); }
        }
    }
}
