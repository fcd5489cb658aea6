using System;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Properties;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// A card pack for diamonds. Its price is the pack's price at the player's highest battleground, less its discount.
    /// </summary>
    public class CardPackShopItem : ShopItem
    {
        public CardPackShopItem(CardPackProperties properties)
        {
            Properties = properties;
        }

        public CardPackProperties Properties { get; private set; }

        public CardPackType CardPackType
        {
            get { return Properties.PackType; }
        }

        public long OriginalDiamondsCost
        {
            get { return Properties.GetPurchaseCostDiamondsAt(RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number); }
        }

        public long DiamondsCost
        {
            get { return (long) Math.Round(OriginalDiamondsCost * (1f - RootController.Instance.CardPackDiscountController.GetDiscount(CardPackType))); }
        }
    }
}
