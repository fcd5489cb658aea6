/*
 * Runs the in-game shop: real-money diamond packs fetched asynchronously from the IAPManager, card
 * packs and coin bundles built from configuration, and a rotating set of single cards bought with
 * coins. Init requests the store list, and OnIAPListAvailable later fills the diamond items.
 * TryPurchaseShopItem dispatches on the item's runtime type, runs currency checks and confirmation
 * alerts, then hands off to PostProcessPurchase to grant the goods. The _isBuyingItem flag blocks
 * overlapping purchases until FinishBuyingItem clears it. Only CardShopState is saved, and
 * FillCardItems rebuilds the card items from it, picking new cards when it expires or the
 * legendary-day flag changes.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Core.Utilities;
using IXBERO.Localization;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Track;
using MELROREN.UI;
using MELROREN.UI.Shop;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.IAP
{
    /// <summary>The responsibilities of this Controller are:
    /// Handling IAPs and fetching the available buyable items from the IAPManager.
    /// Creating ShopItems and populating the shop with them (along with what is configured in the Properties system)
    /// The shop data is not saved, apart from card prices. IAP items are always loaded on Init.</summary>
    public class ShopController : MELROREN.Controller.IController
    {
        private const string CardPackKeyPrefix = "cardPack_";
        /// <summary>
        /// Compared against the third dot-separated segment of a store product identifier to
        /// recognise diamond products.
        /// </summary>
        private const string _diamondsIdentifier = "diamonds";
        /// <summary>
        /// Storage key under which the whole CardShopState sub-dictionary is written by Serialize
        /// and read by Deserialize.
        /// </summary>
        private const string CardShopStateKey = "CardShopState";

        /// <summary>
        /// Set by Delete so that a store-list callback arriving afterwards is ignored.
        /// </summary>
        private bool _destroyed;
        /// <summary>
        /// Re-entry guard for TryPurchaseShopItem; every purchase path has to end in
        /// FinishBuyingItem, directly or through an alert's hidden event, or later purchases are
        /// silently ignored.
        /// </summary>
        private bool _isBuyingItem;

        private CardShopProperties _cardShopProperties;
        /// <summary>
        /// Cleared and refilled in place by OnIAPListAvailable, so a read-only wrapper from
        /// DiamondItems reflects later updates.
        /// </summary>
        private List<IAPShopItem> _diamondItems = new List<IAPShopItem>();
        private List<CardPackShopItem> _cardPackItems = new List<CardPackShopItem>();
        private List<CoinShopItem> _coinItems = new List<CoinShopItem>();
        private List<CardShopItem> _cardItems = new List<CardShopItem>();
        /// <summary>
        /// Replaced by Deserialize in the constructor, so this default only matters until then.
        /// </summary>
        private CardShopState _cardShopState = new CardShopState();

        /// <summary>
        /// Restores the saved card state from storage; the rest of the shop is built later by Init.
        /// </summary>
        public ShopController(Dictionary<string, object> storage)
        {
            _cardShopProperties = new CardShopProperties();
            Deserialize(storage);
        }

        /// <summary>This event is fired when the IAP list is received, but only if the list wasn't empty.</summary>
        public event Action IAPProductsAvailableEvent;

        /// <summary>Only called when a transaction is finished, not per item unlocked.</summary>
        public event Action<ShopItem> ProductBoughtEvent;

        /// <summary>
        /// Raised at the end of every FillCardItems run, whether or not new cards were chosen.
        /// </summary>
        public event Action CardShopItemsChangedEvent;

        /// <summary>
        /// Raised only when the LegendaryCardsSeenByPlayer setter changes the stored value.
        /// </summary>
        public event Action CardsSeenByPlayerChangedEvent;

        /// <summary>To prevent weird scenes from happening, wait until this is true until retrieving IAP items.</summary>
        public bool IAPProductsAreAvailable { get; private set; }

        /// <summary>When the user presses the Shop button.</summary>
        public bool LegendaryCardsSeenByPlayer
        {
            // Reports true only while the saved state is itself a legendary day, so a stale flag
            // from an older rotation reads as false.
            get { return IsStateInLegendaryDay && _cardShopState.LegendarySeenByPlayer; }
            set
            {
                // The previous value is kept so the change event fires only on an actual change;
                // setting the same value twice raises nothing.
                bool oldValue = _cardShopState.LegendarySeenByPlayer;
                _cardShopState.LegendarySeenByPlayer = value;

                if (value != oldValue)
                {
                    EventTools.Fire(CardsSeenByPlayerChangedEvent);
                }
            }
        }

        /// <summary>What the saved value contains: the last set attribute from IsTodayLegendaryDay</summary>
        public bool IsStateInLegendaryDay
        {
            // Unlike IsTodayLegendaryDay, this reads the flag stored when cards were last chosen,
            // so the two differ right after the day changes until FillCardItems runs.
            get { return _cardShopState.IsLegendaryDay; }
        }

        /// <summary>Use this to produce a new couple of cards when the day changes.</summary>
        public bool IsTodayLegendaryDay
        {
            // Uses the local day of the week, while card expiry elsewhere is compared in UTC.
            get { return DateTime.Now.DayOfWeek == _cardShopProperties.LegendaryDay && GetLegendaryDayAllowed(); }
        }

        /// <summary>(mostly formality)</summary>
        public DayOfWeek LegendaryDay
        {
            get { return _cardShopProperties.LegendaryDay; }
        }

        /// <summary>If the player has at least one legendary card, or has unlocked a territory where a legendary card unlocks</summary>
        public bool CanGetLegendaryDay
        {
            get { return GetLegendaryDayAllowed(); }
        }

        /// <summary>
        /// End of the current card rotation in UTC; ShouldChooseNewCards compares DateTime.UtcNow
        /// against it.
        /// </summary>
        public DateTime CardsValidUntilUtc { get { return _cardShopState.StateValidUntilUtc; } }

        /// <summary>
        /// AsReadOnly wraps the list object current at the time of the call.
        /// </summary>
        public IList<IAPShopItem> DiamondItems { get { return _diamondItems.AsReadOnly(); } }

        public IList<CardPackShopItem> CardPackItems { get { return _cardPackItems.AsReadOnly(); } }

        public IList<CoinShopItem> CoinItems { get { return _coinItems.AsReadOnly(); } }

        /// <summary>
        /// FillCardItems assigns a new list to _cardItems, so a wrapper obtained earlier keeps
        /// showing the old items; read this property again after CardShopItemsChangedEvent.
        /// </summary>
        public IList<CardShopItem> CardItems { get { return _cardItems.AsReadOnly(); } }

        //   ███████╗ ███████╗ ██████╗  ██╗  █████╗  ██╗
        //   ██╔════╝ ██╔════╝ ██╔══██╗ ██║ ██╔══██╗ ██║
        //   ███████╗ █████╗   ██████╔╝ ██║ ███████║ ██║
        //   ╚════██║ ██╔══╝   ██╔══██╗ ██║ ██╔══██║ ██║
        //   ███████║ ███████╗ ██║  ██║ ██║ ██║  ██║ ███████╗
        //   ╚══════╝ ╚══════╝ ╚═╝  ╚═╝ ╚═╝ ╚═╝  ╚═╝ ╚══════╝

        private void Deserialize(Dictionary<string, object> storage)
        {
            // Falls back to a fresh CardShopState when nothing is stored under the key, which
            // makes the first FillCardItems choose new cards.
            _cardShopState = StorageHelpers.DictionaryField
                .GetIDictionaryStored<CardShopState>(storage, new CardShopState(), CardShopStateKey);
        }

        /// <summary>
        /// Only the card rotation state is written; diamond, pack and coin items are rebuilt on
        /// every Init.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            var storage = new Dictionary<string, object>();

            StorageHelpers.DictionaryField.SetIDictionaryStored(storage, CardShopStateKey, _cardShopState);

            return storage;
        }

        //   ██╗███╗   ██╗██╗████████╗
        //   ██║████╗  ██║██║╚══██╔══╝
        //   ██║██╔██╗ ██║██║   ██║
        //   ██║██║╚██╗██║██║   ██║
        //   ██║██║ ╚████║██║   ██║
        //   ╚═╝╚═╝  ╚═══╝╚═╝   ╚═╝

        public void Init()
        {
            // Reset first so callers wait for OnIAPListAvailable before using DiamondItems.
            IAPProductsAreAvailable = false;

            // Default pricepoints are handed to the IAPManager before the list request that
            // follows.
            IAPManager.Instance.
                SetDefaultPricepoints(new PricepointsProperties().DefaultPricepoints);

            // The callback runs OnIAPListAvailable, which fills the diamond items and sets
            // IAPProductsAreAvailable.
            IAPManager.Instance.
                GetIAPList(OnIAPListAvailable);

            // Card packs, coin bundles and cards need no store data, so they are built right away.
            InitFromProperties();
        }

        /// <summary>Fetches the IAP list again.</summary>
        public void RefreshIAPList()
        {
            // Useful after an empty result, since OnIAPListAvailable does not retry by itself and
            // leaves IAPProductsAreAvailable false.
            IAPManager.Instance.
                GetIAPList(OnIAPListAvailable);
        }

        public void Delete()
        {
            _destroyed = true;
        }

        //   ██████╗  ██████╗ ██╗  ██╗██████╗  █████╗  ██╗
        //   ██╔══██╗ ██╔══██╗ ██║ ██╔══██╗ ██╔══██╗ ██║
        //   ██████╔╝ ██████╔╝ ██║ ██║  ██║ ███████║ ██║
        //   ██╔═══╝  ██╔══██╗ ██║ ██║  ██║ ██╔══██║ ██║
        //   ██║      ██║  ██║ ██║ ██████╔╝ ██║  ██║ ███████╗
        //   ╚═╝      ╚═╝  ╚═╝ ╚═╝ ╚═════╝  ╚═╝  ╚═╝ ╚══════╝

        private void InitFromProperties()
        {
            // Fresh lists are assigned rather than cleared, so calling Init again replaces the
            // items.
            _cardPackItems = new List<CardPackShopItem>();
            _coinItems = new List<CoinShopItem>();

            // Card packs
            foreach (CardPackType cardPackType in CardPack.BuyablePacks)
            {
                CardPackProperties cardPackProperties = new CardPackProperties(cardPackType);
                // Packs whose properties report them as unavailable never appear in the shop.
                if (!cardPackProperties.IsAvailable)
                {
                    continue;
                }

                _cardPackItems.Add(ShopItem.CreateCardPackItem(cardPackProperties));
            }

            var coinShopProperties = new CoinShopProperties();
            // One coin item per configured entry, priced in diamonds.
            _coinItems = coinShopProperties.CoinShopItems.Select(x =>
            {
                return ShopItem.CreateCoinsItem(x.PriceInDiamonds, x.CoinsAmount);
            }).ToList();

            // Also applies any rotation that expired while the game was closed.
            FillCardItems();
        }

        /// <summary>
        /// Receives the store products requested by Init or RefreshIAPList and turns diamond
        /// products into shop items.
        /// </summary>
        private void OnIAPListAvailable(StoreProduct[] iaps)
        {
            // The controller may have been deleted while the request was pending.
            if (_destroyed) { return; }

            // On a null or empty list, the current diamond items are left as they are and no event
            // fires.
            if (null == iaps || iaps.Length == 0)
            {
                Debug.LogWarning("[ShopController] No IAPs retrieved. Not trying again until next session.");

                return;
            }

            // Cleared only once a non-empty list has arrived, so a refresh does not leave the shop
            // empty on failure.
            _diamondItems.Clear();

            for (int i = 0; i < iaps.Length; ++i)
            {
                var melrorenProduct = new MELRORENStoreProduct(iaps[i]);

                string[] splitId = melrorenProduct.StoreProduct.Identifier.Split('.'); // typical id would be com.game.diamonds.350
                // An id such as com.game.diamonds.350 splits into four parts; any other count is
                // logged and skipped.
                if (splitId.Length != 4)
                {
                    Debug.LogErrorFormat("Can't parse IAP id: {0}", melrorenProduct.StoreProduct.Identifier);
                    continue;
                }

                // Part index 2 is the product kind; only diamond products are accepted and
                // everything else is logged.
                if (splitId[2] == _diamondsIdentifier)
                {
                    _diamondItems.Add(ShopItem.CreateIAPItem(melrorenProduct));
                    continue;
                }

                Debug.LogErrorFormat("I don't understand what kind of product this is: {0}", melrorenProduct.StoreProduct.Identifier);
            }

            // Set even if no product parsed as diamonds, as long as the list itself was not empty.
            IAPProductsAreAvailable = true;
            EventTools.Fire(IAPProductsAvailableEvent);
        }

        //   ██████╗  ██╗   ██╗ ██╗   ██╗ ███████╗
        //   ██╔══██╗ ██║   ██║ ╚██╗ ██╔╝ ██╔════╝
        //   ██████╔╝ ██║   ██║  ╚████╔╝  ███████╗
        //   ██╔══██╗ ██║   ██║   ╚██╔╝   ╚════██║
        //   ██████╔╝ ╚██████╔╝    ██║    ███████║
        //   ╚═════╝   ╚═════╝     ╚═╝    ╚══════╝

        public void TryPurchaseShopItem(ShopItem item)
        {
            // A second call while a purchase is in progress returns at once.
            if (_isBuyingItem) { return; }
            _isBuyingItem = true;

            // Checks run in order on the runtime type; an item matching none of them reaches no
            // path that calls FinishBuyingItem.
            if (item is IAPShopItem)
            {
                TryPurchaseShopItemWithRealMoney(item, ((IAPShopItem)item).Product);
            }
            else if (item is CardPackShopItem)
            {
                var cardPackItem = item as CardPackShopItem;
                // Card packs first show a details alert; the diamond spend happens only after it
                // is confirmed.
                TryPurchaseCardPackShopItemWithDiamonds(cardPackItem, cardPackItem.DiamondsCost);
            }
            else if (item is CoinShopItem)
            {
                TryPurchaseShopItemWithDiamonds(item, ((CoinShopItem)item).DiamondCost);
            }
            else if (item is CardShopItem)
            {
                TryPurchaseCardItemWithCoins(item as CardShopItem);
            }
        }

        /// <summary>
        /// The unused Alert parameter lets this method be registered directly as an alert's
        /// hidden-event callback.
        /// </summary>
        private void FinishBuyingItem(Alert alert = null)
        {
            _isBuyingItem = false;
        }

        //   ██╗ ███████╗ ██╗   ██╗
        //   ██║ ██╔══██╗ ██║   ██║
        //   ██║ ███████║ ██║   ██║
        //   ██║ ██╔══██║ ██║   ██║
        //   ██║ ██║  ██║ ╚██████╔╝
        //   ╚═╝ ╚═╝  ╚═╝  ╚═════╝

        private void TryPurchaseShopItemWithRealMoney(ShopItem item, MELRORENStoreProduct product)
        {
            // When the store is unavailable, the guard is released at once so the player can try
            // again.
            if (!IAPManager.IsAvailable)
            {
                Debug.LogErrorFormat("The IAPManager isn't available, so I can't purchase the following item:\n {0}", item);
                FinishBuyingItem();

                return;
            }

            // The busy alert stays up until the purchase callback hides it.
            AlertController.Instance.Show<BusyWaitingAlert>();

            IAPManager.Instance.PurchaseProduct(product.StoreProduct, x =>
            {
                // Hidden first, whether the purchase succeeded or failed.
                AlertController.Instance.GetAlert<BusyWaitingAlert>().Hide();

                if (!x.Success)
                {
                    // On failure, the guard is released only when this alert is hidden.
                    AlertController.Instance.Show<GenericAlert>(alert =>
                    {
                        alert.LookLikeOkAlert(
                            Localization.Key("purchase.failed_title"));

                        // WARNING:
                        // If this is the good intention, this is the only way to ensure
                        // that this event is triggered in this kind of alerts ($TAG ALERTS_GENERIC_BUTTON)
                        alert.AddOnHiddenEvent(FinishBuyingItem);
                    });

                    return;
                }
                else
                {
                    // Price is converted to double for tracking; the two zeros are passed as they
                    // stand.
                    Tracking.Instance.TrackTransaction(
                        x.OrderId, x.Product.Identifier, (double)x.Product.Price, 0, 0, x.Product.CurrencyCode);
                }

                // The order id is passed on so PostProcessPurchase can mark the purchase as
                // consumed.
                PostProcessPurchase(item, x.OrderId);
            });
        }

        /// <summary>
        /// Shows the pack's contents and odds before charging; the guard is released when that
        /// alert hides, whether the player buys or cancels.
        /// </summary>
        private void TryPurchaseCardPackShopItemWithDiamonds(CardPackShopItem item, long diamondCost)
        {
            AlertController.Instance.Show<BuyCardPackAlert>((x) =>
            {
                x.AddOnHiddenEvent(FinishBuyingItem);

                var props = item.Properties;

                // Both the rarity amounts and the pool of possible cards use this clamped index,
                // so they describe the same battleground range.
                var indexInclOffset = GetIndexForTypeIncludingOffset(props);
                var battlegroundOffset = props.ShopBattlegroundOffset;

                // Get the drop chance for every rarity
                var chanceForRarity = new Dictionary<CardProperties.CardRarity, int>()
                {
                    { CardProperties.CardRarity.Common, props.CommonChance },
                    { CardProperties.CardRarity.Rare, props.RareChance },
                    { CardProperties.CardRarity.Epic, props.EpicChance },
                    { CardProperties.CardRarity.Legendary, props.LegendaryChance },
                };

                // Calculate the number of cards we can receive
                var amountsForRarities = new Dictionary<CardProperties.CardRarity, int>()
                {
                    { CardProperties.CardRarity.Common, CalculateRarityAmount(CardProperties.CardRarity.Common, props, indexInclOffset) },
                    { CardProperties.CardRarity.Rare, CalculateRarityAmount(CardProperties.CardRarity.Rare, props, indexInclOffset) },
                    { CardProperties.CardRarity.Epic, CalculateRarityAmount(CardProperties.CardRarity.Epic, props, indexInclOffset) },
                    { CardProperties.CardRarity.Legendary, CalculateRarityAmount(CardProperties.CardRarity.Legendary, props, indexInclOffset) }
                };

                // Create a list of cards we could get
                List<CardProperties> possiblePulledCards = new List<CardProperties>();

                foreach (CardProperties cardProperties in CardProperties.AllCardProperties)
                {
                    // A card qualifies if its UnlockTerritory minus one lies in the range from
                    // index minus (offset minus one) up to index. Example: index 5 and offset 2
                    // give the range 4 to 5, so cards with UnlockTerritory 5 or 6.
                    if (cardProperties.UnlockTerritory - 1 <= indexInclOffset && cardProperties.UnlockTerritory - 1 >= indexInclOffset - (battlegroundOffset - 1))
                    {
                        possiblePulledCards.Add(cardProperties);
                    }
                }

                // Sort the list of cards for rarity
                possiblePulledCards.Sort((left, right) => -left.Rarity.CompareTo(right.Rarity));

                // Transform the properties to the right respresentation
                var possiblePulledRepresentations = new Dictionary<PlayerCard, int>();
                foreach (CardProperties props1 in possiblePulledCards)
                {
                    // Each card is paired with the drop chance of its rarity, so cards of one
                    // rarity share the same value.
                    possiblePulledRepresentations.Add(new PlayerCard(props1), chanceForRarity[props1.Rarity]);
                }

                x.SetData(
                    possiblePulledRepresentations,
                    chanceForRarity,
                    amountsForRarities,
                    diamondCost,
                    () => 
                    {
                        // Passes false because the pack alert already served as the confirmation,
                        // so no second yes/no prompt appears.
                        TryPurchaseShopItemWithDiamonds(item, item.DiamondsCost, false);
                    }
                );
            });
        }

        /// <summary>Returns 0 if the rarity has no drop chance. Otherwise it takes the minimum of the amount of cards of
        /// this rarity that the pack's points at the battleground can pay for, and the maximum amount for the rarity
        /// multiplied by the unique card maximum at the battleground.</summary>
        private int CalculateRarityAmount(CardProperties.CardRarity rarity, CardPackProperties properties, int battlegroundIndex)
        {
            // A rarity with zero or negative chance contributes no cards, whatever the points
            // allow.
            if (properties.Chance(rarity) <= 0)
                return 0;
            // The properties take a battleground number, one more than the index.
            var maxBattleForRarity = properties.GetUniqueCardMaxAt(battlegroundIndex + 1);
            var maxAmountForRarity = properties.MaxAmount(rarity);
            // Both operands are integers, so the division truncates. Example: 130 points at cost
            // 20 gives 6; max amount 2 times unique max 4 gives 8; the result is 6.
            var amount = Math.Min(properties.GetPointsAt(battlegroundIndex + 1) / properties.Cost(rarity),
                maxAmountForRarity * maxBattleForRarity);
            return amount;
        }

        /// <summary>
        /// Shows an error when diamonds are short; otherwise it charges and grants either after a
        /// yes/no prompt or at once when areYouSurePopup is false.
        /// </summary>
        private void TryPurchaseShopItemWithDiamonds(ShopItem item, long diamondCost, bool areYouSurePopup = true)
        {
            Player player = RootController.Instance.Player;

            // When diamonds are short, nothing is charged and the guard is released when the alert
            // hides.
            if (player.Diamonds < diamondCost)
            {
                AlertController.Instance.Show<GenericAlert>((x) =>
                {
                    x.LookLikeOkAlert(Localization.Key("you_need_more_diamonds"));

                    // WARNING:
                    // The same as with the IAP case ($TAG ALERTS_GENERIC_BUTTON)
                    x.AddOnHiddenEvent(FinishBuyingItem);
                });

                return;
            }

            if (areYouSurePopup)
            {
                AlertController.Instance.Show<GenericAlert>((x) =>
                {
                    x.LookLikeYesNoAlert(
                        Localization.Format(Localization.Key("buy_with_diamonds"),
                            Localization.Integer(diamondCost)),
                        () =>
                        {
                            // Stats are updated before the diamonds are spent and before the goods
                            // are granted.
                            IncreaseGameStatsForItem(item, diamondCost);

                            // The long cost is cast to int for the spend call.
                            player.SpendDiamonds((int)diamondCost);
                            PostProcessPurchase(item);
                        },
                        () =>
                        {
                            // Answering no releases the guard without charging.
                            FinishBuyingItem();
                        });
                });
            }
            else
            {
                IncreaseGameStatsForItem(item, diamondCost);

                player.SpendDiamonds((int)diamondCost);
                PostProcessPurchase(item);
            }
        }

        /// <summary>
        /// Works like the diamond path with coins, but always asks for confirmation.
        /// </summary>
        private void TryPurchaseShopItemWithCoins(ShopItem item, long coinCost)
        {
            Player player = RootController.Instance.Player;

            if (player.Coins < coinCost)
            {
                AlertController.Instance.Show<GenericAlert>((x) =>
                {
                    x.LookLikeOkAlert(Localization.Key("you_need_more_coins"));

                    // WARNING:
                    // The same as with the IAP case ($TAG ALERTS_GENERIC_BUTTON)
                    x.AddOnHiddenEvent(FinishBuyingItem);
                });

                return;
            }

            AlertController.Instance.Show<GenericAlert>((x) =>
            {
                x.LookLikeYesNoAlert(
                    Localization.Format(Localization.Key("buy_with_coins"),
                        Localization.Integer(coinCost)),
                    () =>
                    {
                        IncreaseGameStatsForItem(item, coinCost);

                        player.SpendCoins((int)coinCost);
                        PostProcessPurchase(item);
                    },
                    () =>
                    {
                        FinishBuyingItem();
                    });
            });
        }

        /// <summary>
        /// The PurchaseCardAlert lets the player pick an amount and reports that amount with its
        /// coin cost; the guard is released only when this alert hides.
        /// </summary>
        private void TryPurchaseCardItemWithCoins(CardShopItem item)
        {
            Player player = RootController.Instance.Player;

            AlertController.Instance.Show<PurchaseCardAlert>((x) =>
            {
                x.SetData(item, 
                    (amount, cost) =>
                {
                    // When coins are short, an alert is shown but the card alert stays open, so
                    // the player can pick a smaller amount.
                    if (player.Coins < cost)
                    {
                        AlertController.Instance.Show<GenericAlert>((y) =>
                        {
                            y.LookLikeOkAlert(Localization.Key("you_need_more_coins"));
                        });

                        return;
                    }

                    AlertController.Instance.Show<GenericAlert>((y) =>
                    {
                        y.LookLikeYesNoAlert(
                            Localization.Format(Localization.Key("buy_with_coins"),
                                Localization.Integer(cost)),
                            () =>
                            {
                                // Cost is passed as the stat value, though only coin and card-pack
                                // items change stats.
                                IncreaseGameStatsForItem(item, cost);

                                player.SpendCoins((int)cost);
                                PostProcessCardPurchase(item, amount, cost);
                                // Hiding the card alert triggers its hidden event, which runs
                                // FinishBuyingItem.
                                x.Hide();
                            },
                            null);
                    });
                });

                // Registered after SetData, but still on the same alert instance whose hiding ends
                // the purchase.
                x.AddOnHiddenEvent(FinishBuyingItem);
            });
        }

        /// <summary>
        /// Coin items record the diamonds converted and card packs record the pack type; other item
        /// types leave the stats unchanged.
        /// </summary>
        private static void IncreaseGameStatsForItem(ShopItem item, long diamondCost)
        {
            if (item is CoinShopItem)
            {
                RootController.Instance.GameStats.IncreaseTimesDiamondsConverted((int)diamondCost);
            }
            else if (item is CardPackShopItem)
            {
                RootController.Instance.GameStats.IncreaseCardPacksBought(((CardPackShopItem)item).CardPackType);
            }
        }

        //   ██████╗   ██████╗  ███████╗ ████████╗
        //   ██╔══██╗ ██╔═══██╗ ██╔════╝ ╚══██╔══╝
        //   ██████╔╝ ██║   ██║ ███████╗    ██║
        //   ██╔═══╝  ██║   ██║ ╚════██║    ██║
        //   ██║      ╚██████╔╝ ███████║    ██║
        //   ╚═╝       ╚═════╝  ╚══════╝    ╚═╝

        public void PostProcessPurchase(ShopItem item, string iapOrderId = "")
        {
            // Grants the goods of an already paid purchase; charging happens in the Try methods,
            // not here.
            if (item is IAPShopItem)
            {
                var dmItem = item as IAPShopItem;

                Tracking.Instance.TrackEvent(EventIDs.DiamondsIapPurchased, dmItem.Product.DiamondsAmount);

                // Diamonds are added before the order is marked as consumed.
                RootController.Instance.Player.AddDiamonds((int)dmItem.Product.DiamondsAmount);

                IAPPurchaseDatabase.MarkPurchaseAsConsumed(iapOrderId);

                // The guard stays set until the success alert is hidden.
                AlertController.Instance.Show<GenericAlert>((alert) =>
                {
                    alert.LookLikeOkAlert(
                        Localization.Format(Localization.Key("purchase.success_desc"),
                            Localization.Literal(dmItem.Product.StoreProduct.Title)));

                    // WARNING:
                    // If this is the good intention, this is the only way to ensure
                    // that this event is triggered in this kind of alerts ($TAG ALERTS_GENERIC_BUTTON)
                    alert.AddOnHiddenEvent(FinishBuyingItem);
                });
            }
            else if (item is CardPackShopItem)
            {
                var cardPack = item as CardPackShopItem;

                var cardPackProperties = new CardPackProperties(cardPack.CardPackType);

                Tracking.Instance.TrackValueEvent(EventIDs.CardpackPurchase, cardPack.DiamondsCost, cardPackProperties.BaseKey);

                // The pack opens at the clamped index plus one, the same battleground number used
                // for its points and unique maximum.
                RootController.Instance.CardPackController.OpenBoughtCardPack(cardPack.CardPackType, GetIndexForTypeIncludingOffset(cardPackProperties) + 1);

                FinishBuyingItem();
            }
            else if (item is CoinShopItem)
            {
                var coinItem = item as CoinShopItem;

                Tracking.Instance.TrackValueEvent(EventIDs.CoinsPurchase, coinItem.DiamondCost, coinItem.CoinsAmount);

                RootController.Instance.Player.AddCoins((int)coinItem.CoinsAmount);

                FinishBuyingItem();
            }
            else if (item is CardShopItem)
            {
                var cardItem = item as CardShopItem;

                // Grants a single card at its one-card coin cost without spending any coins here.
                PostProcessCardPurchase(cardItem, 1, cardItem.CoinCost(1));
                // Returns early so ProductBoughtEvent is not raised twice for card items.
                return; // PostProcessCardPurchase fires the event itself
            }

            EventTools.Fire(ProductBoughtEvent, item);
        }

        /// <summary>
        /// Tracks the card purchase, grants the cards, bumps its bought count so the price rises,
        /// and raises ProductBoughtEvent.
        /// </summary>
        private void PostProcessCardPurchase(CardShopItem item, long amount, long cost)
        {
            var cardProps = new CardProperties(item.CardName);

            Tracking.Instance.TrackValueEvent(EventIDs.CardPurchase, cost, item.CardName);
            // Any amount type other than One or Five is tracked as "level".
            string amt = item.AmountType == CardShopItem.PurchaseAmountType.One
                ? "1"
                : (item.AmountType == CardShopItem.PurchaseAmountType.Five ? "5" : "level");
            // The action combines the lowercased rarity with the amount label. Example: an epic
            // card bought five at a time gives "epic_5".
            Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.CardPurchase2)
                .FormatAction(cardProps.Rarity.ToString().ToLower() + "_" + amt)
                .FormatLabel(item.CardName)
                .WithValue(cost));

            RootController.Instance.Player.AddCard(item.CardName, CardFoundSource.Shop, amount);
            ProcessCardItemAfterPurchase(item, (int)amount);

            EventTools.Fire(ProductBoughtEvent, item as ShopItem);
        }

        /// <summary>This method is only for Cards in the Shop. It will record the number of times the card has been purchased
        /// and refill the card items.</summary>
        public void ProcessCardItemAfterPurchase(CardShopItem item, int timesBought)
        {
            // Only cards in the current rotation have an entry; a missing entry is logged and its
            // count is left unchanged.
            if (_cardShopState.CardsTimesBought.ContainsKey(item.CardName))
            {
                _cardShopState.CardsTimesBought[item.CardName] += timesBought;
            }
            else
            {
                Debug.LogErrorFormat("A card ({0}) was bought, but it doesn't appear in the card state, so its price cannot be updated.", item.CardName);
            }

            // Rebuilds the items so the new bought count shows up as a new price.
            FillCardItems();
        }

        //   ██████╗  ███████╗   ██████╗  ██████╗   ██████╗  ██████╗ 
        //   ██╔══██╗ ██╔════╝  ██╔════╝ ██╔═══██╗ ██╔════╝ ██╔═══██╗
        //   ██████╔╝ █████╗    ██║      ██║   ██║ ██║      ██║   ██║
        //   ██╔═══╝  ██╔══╝    ██║      ██║   ██║ ██║      ██║   ██║
        //   ██║      ███████╗  ╚██████╗ ╚██████╔╝ ╚██████╗ ╚██████╔╝
        //   ╚═╝      ╚══════╝   ╚═════╝  ╚═════╝   ╚═════╝  ╚═════╝

        public void UpdateCardsIfNecessary()
        {
            // Rebuilds only when the rotation has expired or the legendary-day flag has changed.
            if (ShouldChooseNewCards(IsTodayLegendaryDay))
            {
                FillCardItems();
            }
        }

        /// <summary>
        /// Rebuilds _cardItems from the saved state, first choosing a new rotation when
        /// ShouldChooseNewCards says so, and always raises CardShopItemsChangedEvent.
        /// </summary>
        private void FillCardItems()
        {
            _cardItems = new List<CardShopItem>();
            bool isTodayLegendaryDay = IsTodayLegendaryDay;

            if (ShouldChooseNewCards(isTodayLegendaryDay))
            {
                if (isTodayLegendaryDay)
                {
                    // A legendary rotation lasts until the next local midnight, expressed in UTC.
                    _cardShopState.StateValidUntilUtc = DateTime.Today.ToUniversalTime() + TimeSpan.FromDays(1);
                }
                else if (DateTime.UtcNow > _cardShopState.StateValidUntilUtc)
                {
                    // Otherwise the end moves forward by one configured interval from the old end.
                    // Example: interval 21600 s and end 06:00, checked at 08:00, gives 12:00.
                    var newInterval = TimeSpan.FromSeconds((double)_cardShopProperties.NewCardsEverySeconds);
                    var val = _cardShopState.StateValidUntilUtc;
                    var nextVal = val + newInterval;
                    // If one step is still in the past, counting restarts at today's local
                    // midnight. Example: interval 86400 s and an end two days ago gives yesterday,
                    // still past, so the new end is tomorrow's midnight.
                    if (DateTime.UtcNow > nextVal)
                    {
                        val = DateTime.Today.ToUniversalTime();
                        nextVal = val + newInterval;
                    }

                    _cardShopState.StateValidUntilUtc = nextVal;
                }

                // Territory Number is compared with each card's UnlockTerritory.
                int highestUnlocked = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number;

                IList<CardProperties> buyableCards = CardProperties.AllCardProperties;
                // Drops cards not yet unlocked and cards in the outgoing rotation, so the new
                // picks differ from the current ones.
                buyableCards.RemoveAll(props =>
                {
                    return props.UnlockTerritory > highestUnlocked ||
                           _cardShopState.CardsTimesBought.Contains((kv) => kv.Key == props.BaseKey);
                });

                // Turn that list into what could appear in the shop:
                // Only cards that haven't been maxed out
                var buyableCardsByRarity = new Dictionary<CardProperties.CardRarity, List<CardProperties>>();

                // Each rarity keeps only cards the player already owns that are below max level.
                buyableCardsByRarity[CardProperties.CardRarity.Common] =
                    buyableCards.Where(x => FindNonMaxedCardsOfRarity(x, CardProperties.CardRarity.Common));
                buyableCardsByRarity[CardProperties.CardRarity.Rare] =
                    buyableCards.Where(x => FindNonMaxedCardsOfRarity(x, CardProperties.CardRarity.Rare));
                buyableCardsByRarity[CardProperties.CardRarity.Epic] =
                    buyableCards.Where(x => FindNonMaxedCardsOfRarity(x, CardProperties.CardRarity.Epic));
                buyableCardsByRarity[CardProperties.CardRarity.Legendary] =
                    buyableCards.Where(x => FindNonMaxedCardsOfRarity(x, CardProperties.CardRarity.Legendary));

                // Clear and fill card list, always some cards of each rarity
                _cardShopState.CardsTimesBought.Clear();
                // The first slot is legendary on legendary days and common otherwise; a rare and
                // an epic slot follow, and each may fall back to a lower rarity or stay empty.
                if (isTodayLegendaryDay)
                {
                    ChooseNewCard(CardProperties.CardRarity.Legendary, buyableCardsByRarity);
                }
                else
                {
                    ChooseNewCard(CardProperties.CardRarity.Common, buyableCardsByRarity);
                }
                ChooseNewCard(CardProperties.CardRarity.Rare, buyableCardsByRarity);
                ChooseNewCard(CardProperties.CardRarity.Epic, buyableCardsByRarity);

                // A new rotation is unseen, and its legendary flag is stored so
                // ShouldChooseNewCards can spot a day change.
                _cardShopState.LegendarySeenByPlayer = false;
                _cardShopState.IsLegendaryDay = isTodayLegendaryDay;
            }

            // Create new shop items and add them to the shop
            foreach (var kv in _cardShopState.CardsTimesBought)
            {
                var name = kv.Key;
                CardProperties.CardRarity rarity = new CardProperties(name).Rarity;
                // The bought count is passed with the rarity cost when the item is made, so repeat
                // purchases change what the item shows.
                int timesBought = _cardShopState.CardsTimesBought[name];
                int cost = _cardShopProperties.GetCardCostForRarity(rarity);

                _cardItems.Add(new CardShopItem(cost, timesBought, name));
            }

            EventTools.Fire(CardShopItemsChangedEvent);
        }

        /// <summary>For each fresh game state, it will keep track of the number of times that each card was bought, and it is reset when the day changes.
        /// The cost of each card is determined by that field.</summary>
        private class CardShopState : StorageHelpers.IDictionaryStored
        {
            /// <summary>
            /// Holds the card rotation: its end time, the cards for sale with their bought counts,
            /// and the legendary flags, saved as one sub-dictionary.
            /// </summary>
            private const string StateValidUntilKey = "StateValidUntil";
            private const string CardsTimesBoughtKey = "CardsTimesBought";
            private const string LegendarySeenByPlayerKey = "LegendarySeenByPlayer";
            private const string IsLegendaryDayKey = "IsLegendaryDay";

            /// <summary>
            /// The constructor overwrites this default.
            /// </summary>
            private DateTime _stateValidUntil = new DateTime(0, DateTimeKind.Utc);

            /// <summary>Key: baseKey of a Card. Value: the number of times it has been bought, which also translates into the in-shop price.</summary>
            private Dictionary<string, int> _cardsForSale = new Dictionary<string, int>();

            public CardShopState()
            {
                // Today's local midnight in UTC is already past, so a fresh state is treated as
                // expired and triggers a new rotation.
                _stateValidUntil = DateTime.Today.ToUniversalTime();
            }

            public bool LegendarySeenByPlayer { get; set; }

            public bool IsLegendaryDay { get; set; }

            public DateTime StateValidUntilUtc
            {
                get { return _stateValidUntil; }
                set { _stateValidUntil = value; }
            }

            public Dictionary<string, int> CardsTimesBought
            {
                get { return _cardsForSale; }
                set { _cardsForSale = value; }
            }

            /// <summary>
            /// Missing keys fall back to false, zero ticks and an empty dictionary; zero ticks
            /// means the rotation counts as expired.
            /// </summary>
            public void Deserialize(Dictionary<string, object> storage)
            {
                LegendarySeenByPlayer = StorageHelpers.DictionaryField.
                    Get<bool>(storage, false, LegendarySeenByPlayerKey);

                IsLegendaryDay = StorageHelpers.DictionaryField.
                    Get<bool>(storage, false, IsLegendaryDayKey);

                // Ticks are read back with UTC kind to match how they are written.
                _stateValidUntil = new DateTime(StorageHelpers.DictionaryField.
                    Get<long>(storage, 0, StateValidUntilKey), DateTimeKind.Utc);

                _cardsForSale = StorageHelpers.SubDictionary.
                    Get<int>(storage, new Dictionary<string, int>(), CardsTimesBoughtKey);
            }

            public Dictionary<string, object> Serialize()
            {
                var storage = new Dictionary<string, object>();

                StorageHelpers.DictionaryField.
                    Set<bool>(storage, LegendarySeenByPlayerKey, LegendarySeenByPlayer);

                StorageHelpers.DictionaryField.
                    Set<bool>(storage, IsLegendaryDayKey, IsLegendaryDay);

                // Stored as raw ticks; the kind is not saved and is restored as UTC.
                StorageHelpers.DictionaryField.
                    Set<long>(storage, StateValidUntilKey, _stateValidUntil.Ticks);

                StorageHelpers.SubDictionary.
                    Set<int>(storage, CardsTimesBoughtKey, _cardsForSale);

                return storage;
            }
        }

        /// <summary>
        /// True if the card has the given rarity and the player owns it without it having reached its max level.
        /// </summary>
        private bool FindNonMaxedCardsOfRarity(CardProperties cardProperties, CardProperties.CardRarity cardRarity)
        {
            if(cardProperties.Rarity != cardRarity) {
                return false;
            }
            
            // The card is looked up by its BaseKey, the same key used in the rotation's
            // dictionary.
            PlayerCard cardInstance = RootController.Instance.Player.GetCardByName(cardProperties.BaseKey);

            return RootController.Instance.Player.OwnsCard(cardProperties.BaseKey) && !cardInstance.ReachedMaxLevel;
        }

        /// <summary>
        /// This method calculates the current battlegroundIndex (current) + offset set in the cardPacks config obj, and never goes above the
        /// highest index possible
        /// </summary>
        private int GetIndexForTypeIncludingOffset(CardPackProperties props)
        {
            // Clamped to the highest index. Example: unlocked index 3, offset 2, highest index 4
            // gives 4.
            int offset = props.ShopBattlegroundOffset;
            return Math.Min(RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Index + offset,
                RootController.Instance.CampaignController.HighestTerritoryIndex());
        }

        private bool GetLegendaryDayAllowed()
        {
            var player = RootController.Instance.Player;

            // If the player has found a legendary card, the player can have legendary day
            if (player.FoundCardCollection.Contains(card => card.Rarity == CardProperties.CardRarity.Legendary))
            {
                return true;
            }

            // If the player has had enough experience to unlock a legendary...
            int unlockedForMinLvl = Int32.MaxValue;

            // Finds the lowest UnlockTerritory among legendary cards; if none exist,
            // Int32.MaxValue remains and the check below cannot pass in practice.
            foreach (var cardProps in CardProperties.AllCardProperties)
            {
                if (cardProps.Rarity == CardProperties.CardRarity.Legendary
                    &&
                    cardProps.UnlockTerritory < unlockedForMinLvl)
                {
                    unlockedForMinLvl = cardProps.UnlockTerritory;
                }
            }

            if (RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number >= unlockedForMinLvl)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// True when the rotation's end has passed or the stored legendary flag differs from
        /// today's.
        /// </summary>
        private bool ShouldChooseNewCards(bool isTodayLegendaryDay)
        {
            return DateTime.UtcNow > _cardShopState.StateValidUntilUtc || _cardShopState.IsLegendaryDay != isTodayLegendaryDay;
        }

        private void ChooseNewCard(CardProperties.CardRarity rarity, Dictionary<CardProperties.CardRarity, List<CardProperties>> buyableCards)
        {
            // Check validity of rarity and fall back to a lower rarity until a card is found
            while (buyableCards[rarity].Count == 0 && rarity > CardProperties.CardRarity.Common)
            {
                rarity--;
            }

            // If even the lowest rarity is empty, the slot is left out.
            if (buyableCards[rarity].Count == 0)
            {
                return;
            }

            // Chose a card from all items with the fallback rarity
            CardProperties newCard = buyableCards[rarity].PickRandom();
            // Removed from the pool so a later slot that falls back to the same rarity cannot pick
            // it again.
            buyableCards[rarity].Remove(newCard);
            // A new card starts with a bought count of zero, its base price.
            _cardShopState.CardsTimesBought.Add(newCard.BaseKey, 0);
        }
    }
}
