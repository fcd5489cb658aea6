/*
 * Drives the shop screen: it fills four presenter lists (card packs, cards, coins and diamond
 * purchases) from the root shop controller, keeps them in step through controller events, and
 * sends item clicks back to the controller as purchase attempts. Event handlers are attached in
 * OnEnable and detached in OnDisable, so lists only refresh while the view is enabled. Diamond
 * items depend on in-app products that may not be loaded yet, so that list is filled either at
 * once or when the controller reports them available. Static GotoSection helpers open the shop
 * through the navigation controller and scroll to one section a frame later.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using IXBERO.UI;

using MELROREN.Audio;
using MELROREN.CardPacks;
using MELROREN.UI.Shop;
using MELROREN.Properties;
using MELROREN.IAP;
using MELROREN.Controller;

namespace MELROREN.UI
{
    public class ShopViewController : ViewController 
    {
        [SerializeField] private IapShopItemPresenterList diamondList;
        [SerializeField] private CardPackShopItemPresenterList cardPackList;
        [SerializeField] private CardShopItemPresenterList cardList;
        [SerializeField] private CoinShopItemPresenterList coinList;
        [SerializeField] private ScrollToPosition scrollToPosition;

        /// <summary>
        /// Set to false by each Scroll method so the next OnShown skips the free-pack prompt;
        /// OnShown resets it to true, so only one show is affected.
        /// </summary>
        private bool _tryShowFreePacks = true;

        public override ViewType Type {
            get {
                return ViewType.Shop;
            }
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();

            var controller = RootController.Instance.ShopController;

            controller.ProductBoughtEvent += OnProductBought;
            controller.CardShopItemsChangedEvent += OnShopCardsChanged;
            RootController.Instance.CardPackDiscountController.PackDiscountChangedEvent += OnPackDiscountChanged;
            
            FillCardPacksList();
            // Lets the controller refresh its card offers before FillCardsList reads them.
            controller.UpdateCardsIfNecessary();
            FillCardsList();
            
            var sortedCoins = new List<CoinShopItem>(controller.CoinItems);
            // Ascending by diamond cost, e.g. costs 50, 10, 25 are shown as 10, 25, 50.
            sortedCoins.Sort((lhs, rhs) => lhs.DiamondCost.CompareTo(rhs.DiamondCost));
            coinList.SetData(sortedCoins.ToArray(), OnItemClicked);
            
            if (controller.IAPProductsAreAvailable)
            {
                OnProductsAvailable();
            }
            else
            {
                // OnProductsAvailable removes this handler itself, so the list is filled once per
                // enable.
                controller.IAPProductsAvailableEvent += OnProductsAvailable;
                RootController.Instance.ShopController.RefreshIAPList();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            var controller = RootController.Instance.ShopController;

            controller.CardShopItemsChangedEvent -= OnShopCardsChanged;
            controller.ProductBoughtEvent -= OnProductBought;
            // Removing a handler that was never added is a no-op for a C# event, so this is fine
            // even when products were already available.
            controller.IAPProductsAvailableEvent -= OnProductsAvailable;
            RootController.Instance.CardPackDiscountController.PackDiscountChangedEvent -= OnPackDiscountChanged;
        }

        protected void Update() {
            // Polled every frame; when the controller actually changes the offers, it raises
            // CardShopItemsChangedEvent and FillCardsList rebuilds the list.
            RootController.Instance.ShopController.UpdateCardsIfNecessary( );
        }

        protected override void OnShown() {
            RootController.Instance.ShopController.LegendaryCardsSeenByPlayer = true;
            if( _tryShowFreePacks ) {
                cardPackList.TryShowFreePacks( );
            }
            _tryShowFreePacks = true;
        }

        protected override void OnHidden()
        {
            base.OnHidden();

            cardPackList.ResetScrollPosition();
        }

        public static void GotoCardPackSection()
        {
            GotoSection(controller => controller.ScrollToCardPacks()); 
        }

        public static void GotoCoinSection()
        {
            GotoSection(controller => controller.ScrollToCoins()); 
        }

        public static void GotoDiamondSection()
        {
            GotoSection(controller => controller.ScrollToDiamonds()); 
        }

        private static void GotoSection(Action<ShopViewController> scrollMethod) 
        {
            if (UIBehaviourSingleton<NavigationController>.IsAvailable)
            {
                var shopView = UIBehaviourSingleton<NavigationController>.Instance.Show(ViewController.ViewType.Shop) as ShopViewController;

                if (shopView != null)
                {
                    // The scroll runs one frame after Show, through a coroutine started on the
                    // shop view itself.
                    shopView.StartCoroutine(Invoker.ActionRoutine.InvokeActionNextFrame(() =>
                        {
                            scrollMethod(shopView);
                        })) ;
                }
            }                  
        }

        public void ScrollToCardPacks()
        {
            _tryShowFreePacks = false;
            scrollToPosition.ScrollToCenter(cardPackList.transform as RectTransform);
        }

        public void ScrollToCoins()
        {
            _tryShowFreePacks = false;
            scrollToPosition.ScrollTo(coinList.transform as RectTransform);
        }

        public void ScrollToDiamonds()
        {
            _tryShowFreePacks = false;
            scrollToPosition.ScrollTo(diamondList.transform as RectTransform);
        }

        private void OnProductsAvailable()
        {
            var controller = RootController.Instance.ShopController;
            controller.IAPProductsAvailableEvent -= OnProductsAvailable;
            
            var sortedCurrency = new List<IAPShopItem>(controller.DiamondItems);
            // Ascending by store price, so the cheapest diamond package comes first.
            sortedCurrency.Sort((lhs, rhs) => lhs.Product.StoreProduct.Price.CompareTo(rhs.Product.StoreProduct.Price));
            
            diamondList.SetData(sortedCurrency.ToArray(), OnItemClicked);

        }

        private void OnItemClicked(ShopItem item)
        {
            RootController.Instance.ShopController.TryPurchaseShopItem(item);
        }

        private void FillCardPacksList()
        {
            var sortedPacks = new List<CardPackShopItem>(RootController.Instance.ShopController.CardPackItems);
            // rhs is compared to lhs, so this sorts descending. Original costs 100, 500, 250
            // become 500, 250, 100.
            sortedPacks.Sort((lhs, rhs) => rhs.OriginalDiamondsCost.CompareTo(lhs.OriginalDiamondsCost));
            cardPackList.SetData(sortedPacks.ToArray(), OnItemClicked);
        }

        private void FillCardsList()
        {
            var controller = RootController.Instance.ShopController;

            var sortedCards = new List<CardShopItem>(controller.CardItems);
            // Sorts by ascending rarity. List.Sort is not stable, so cards of equal rarity may
            // appear in any order. Both CardProperties are built anew on every comparison.
            sortedCards.Sort((lhs, rhs) =>
            {
                var lhsCard = new CardProperties(lhs.CardName);
                var rhsCard = new CardProperties(rhs.CardName);
                
                return lhsCard.Rarity.CompareTo(rhsCard.Rarity);
            });
            cardList.SetData(sortedCards.ToArray(), OnItemClicked);
        }

        private void OnProductBought(ShopItem item)
        {
            // Coin items play the coin sound. Diamond IAP items play the diamond sound. Any other
            // item plays nothing.
            if (item is CoinShopItem)
            {
                AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CoinsAdded);
            }
            else if (item is IAPShopItem)
            {
                var iapItem = item as IAPShopItem;
                if (iapItem.Product.ContainsDiamonds)
                {
                    AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.DiamondsAdded);
                }
            }
        }

        private void OnPackDiscountChanged(CardPackType packType)
        {
            // The pack type is ignored, and the whole pack list is rebuilt.
            FillCardPacksList();
        }

        private void OnShopCardsChanged()
        {
            FillCardsList();
            
            var controller = RootController.Instance.ShopController;
            // Legendary cards count as seen only if the new offers arrive while the shop is on
            // screen. Otherwise OnShown marks them seen later.
            if(ViewStatus == ViewStatus.Shown) controller.LegendaryCardsSeenByPlayer = true;
        }
    }
}
