/*
 * Tracks which buyable card pack types are discounted, stores that state and raises an event for
 * each pack type whose discount turns on or off. Timed discounts end at a stored UTC time, which
 * UpdateTimedDiscounts has to be polled to check, and buying a pack removes only that pack's
 * discount. One-time discounts never expire, but buying any discounted pack clears all of them.
 * Init subscribes to the shop's purchase event and Delete unsubscribes. Every change is compared
 * against the previous set so that listeners hear only about types that actually changed.
 */
namespace MELROREN.CardPacks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UI.Shop;
    using UnityEngine;
    using Controller;
    using IAP;
    using static StorageHelpers.DictionaryField;
    using static StorageHelpers.SubList<System.Int32>;


    public class CardPackDiscountController : IController
    {
        public delegate void PackDiscountChangedHandler(CardPackType packType);

        public event PackDiscountChangedHandler PackDiscountChangedEvent;

        private const string IndividualDiscountsKey = "IndividualDiscounts";
        private const string DiscountEndTimeKey = "DiscountEndTime";
        private const string DiscountsEnabledKey = "DiscountsEnabled";
        private const string DiscountsAreTimedKey = "DiscountsAreTimed";

        /// <summary>
        /// When true, a purchase removes only the bought pack's discount. When false, a purchase
        /// clears every discount.
        /// </summary>
        private bool _individualDiscounts;
        /// <summary>
        /// DateTime.MaxValue means the discounts never expire.
        /// </summary>
        private DateTime _discountEndTime = DateTime.MaxValue;
        private HashSet<CardPackType> _discountsEnabled = new HashSet<CardPackType>();
        /// <summary>
        /// The set as of the last notification. OnDiscountsChanged compares against it to decide
        /// which types to report.
        /// </summary>
        private HashSet<CardPackType> _previousDiscountsEnabled = new HashSet<CardPackType>();
        private bool _discountsAreTimed;

        private void FirePackDiscountChangedEvent(CardPackType packType)
        {
            if (PackDiscountChangedEvent != null)
            {
                PackDiscountChangedEvent(packType);
            }
        }

        private ShopController _shop;

        public bool DiscountsAreAvailable
        {
            get { return _discountsEnabled.Count != 0; }
        }

        public bool Initialized { get; private set; }

        public CardPackDiscountController(Dictionary<string, object> storage)
        {
            Deserialize(storage);
        }

        public bool DiscountsAreTimed
        {
            get { return _discountsAreTimed; }
        }

        public DateTime DiscountEndTime
        {
            get { return _discountEndTime; }
        }

        private enum DiscountType
        {
            Individual,
            Global
        }

        public void Delete()
        {
            if (_shop != null)
            {
                _shop.ProductBoughtEvent -= OnShopItemBought;
            }
        }

        /// <summary>
        /// No purchase has any effect on discounts until this is called.
        /// </summary>
        public void Init(ShopController shop)
        {
            Initialized = true;

            _shop = shop;
            _shop.ProductBoughtEvent += OnShopItemBought;
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            _individualDiscounts = Get<bool>(storage, false, IndividualDiscountsKey);
            // Stored as ticks and read back as UTC to match the DateTime.UtcNow comparison. A
            // missing key gives MaxValue, which means no expiry.
            _discountEndTime = new DateTime(Get<long>(storage, DateTime.MaxValue.Ticks, DiscountEndTimeKey),
                DateTimeKind.Utc);
            _discountsAreTimed = Get<bool>(storage, false, DiscountsAreTimedKey);

            List<int> discountsEnabled = DeserializeOrCreateList(storage, DiscountsEnabledKey);
            List<CardPackType> discountsEnabledAsPackEnum =
                discountsEnabled.ConvertAll(x => (CardPackType) x);
            _discountsEnabled = new HashSet<CardPackType>(discountsEnabledAsPackEnum);
            // The snapshot starts equal to the loaded set, so loading itself raises no events.
            _previousDiscountsEnabled = new HashSet<CardPackType>(_discountsEnabled);
        }

        public Dictionary<string, object> Serialize()
        {
            var storage = new Dictionary<string, object>();

            Set(storage, IndividualDiscountsKey, _individualDiscounts);
            Set(storage, DiscountEndTimeKey, _discountEndTime.Ticks);
            Set(storage, DiscountsAreTimedKey, _discountsAreTimed);

            var discountsEnabled = new List<CardPackType>(_discountsEnabled);
            var discountsEnabledAsInt = discountsEnabled.ConvertAll(x => (int) x);
            Set(storage, DiscountsEnabledKey, ToStorage(discountsEnabledAsInt));

            return storage;
        }

        /// <summary>
        /// For example, 1.5 hours from now sets the end to UtcNow plus 90 minutes, with per-pack
        /// removal on purchase.
        /// </summary>
        public void EnableTimedDiscounts(float durationHours)
        {
            _discountsEnabled.Clear();
            foreach (var packType in CardPack.BuyablePacks)
            {
                _discountsEnabled.Add(packType);
            }

            _discountEndTime = DateTime.UtcNow + TimeSpan.FromHours(durationHours);
            _individualDiscounts = true;
            _discountsAreTimed = true;
            OnDiscountsChanged();
        }

        /// <summary>
        /// The end time is set to MaxValue, so UpdateTimedDiscounts never clears these discounts.
        /// </summary>
        public void EnableOneTimeDiscounts()
        {
            _discountsEnabled.Clear();
            foreach (var packType in CardPack.BuyablePacks)
            {
                _discountsEnabled.Add(packType);
            }

            _discountEndTime = DateTime.MaxValue;
            _individualDiscounts = false;
            _discountsAreTimed = false;
            OnDiscountsChanged();
        }

        public void DisableCardPackDiscounts()
        {
            _discountsEnabled.Clear();
            OnDiscountsChanged();
        }

        public float GetDiscount(CardPackType packType)
        {
            if (HasDiscount(packType))
            {
                // Every discounted pack gets the same constant rate, and packs without a discount
                // get 0.
                return Constants.CardPackDiscount;
            }
            else
            {
                return 0.0f;
            }
        }

        public bool HasDiscount(CardPackType packType)
        {
            return _discountsEnabled.Contains(packType);
        }

        /// <summary>
        /// Discounts end only when this is called, so until then an expired discount still applies.
        /// </summary>
        public void UpdateTimedDiscounts()
        {
            if (DateTime.UtcNow >= _discountEndTime)
            {
                _discountsEnabled.Clear();
                OnDiscountsChanged();
            }
        }

        /// <summary>
        /// Fires for the symmetric difference of the two sets. If the previous set was {Gold,
        /// Platinum} and the current one is {Platinum, Titanium}, events fire for Gold and
        /// Titanium. The snapshot is then updated.
        /// </summary>
        private void OnDiscountsChanged()
        {
            foreach (var type in _previousDiscountsEnabled)
            {
                if (!_discountsEnabled.Contains(type))
                {
                    FirePackDiscountChangedEvent(type);
                }
            }

            foreach (var type in _discountsEnabled)
            {
                if (!_previousDiscountsEnabled.Contains(type))
                {
                    FirePackDiscountChangedEvent(type);
                }
            }

            _previousDiscountsEnabled = new HashSet<CardPackType>(_discountsEnabled);
        }

        private void OnShopItemBought(ShopItem item)
        {
            CardPackShopItem cardPackItem = item as CardPackShopItem;
            if (cardPackItem == null)
            {
                return;
            }

            if (!_discountsEnabled.Contains(cardPackItem.CardPackType))
            {
                return;
            }

            // Buying in timed mode keeps the other packs discounted, while buying in one-time mode
            // ends every discount.
            if (_individualDiscounts)
            {
                _discountsEnabled.Remove(cardPackItem.CardPackType);
            }
            else
            {
                _discountsEnabled.Clear();
            }

            OnDiscountsChanged();
        }
    }
}
