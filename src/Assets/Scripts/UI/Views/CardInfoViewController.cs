/*
 * Init binds a card and a predicate and records the view to return to, and every later change
 * refreshes the widgets through UpdateContent. An upgrade checks the coins first, then spends
 * them, levels the card and adds its experience in that order, shows the reveal and refreshes. The
 * reveal stays over the popup until it is clicked.
 */
using System;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using MELROREN.Controller;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// The card popup: a card at its level with its name, description and progress. Upgrade spends the card's upgrade
    /// coins, levels it up and gives the player its experience (a level-up is announced); use puts it into the deck on
    /// the collection screen; back returns to the view the popup was opened from.
    /// </summary>
    public class CardInfoViewController : ViewController
    {
        [SerializeField] private RectTransform cardRoot;
        [SerializeField] private CardAtLevelPresenter cardPresenter;
        [SerializeField] private TextMeshProUGUI cardName;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private CardProgressBar progressBar;
        [SerializeField] private Button upgradeButton;
        [SerializeField] private TextMeshProUGUI upgradeCostText;
        [SerializeField] private Button useButton;
        [SerializeField] private UpgradeCardPresenter upgradeReveal;

        private PlayerCard _card;
        private Func<PlayerCard, bool> _useButtonShownPredicate;
        private ViewType _returnView;

        public override ViewType Type { get { return ViewType.CardInfo; } }

        public void Init(PlayerCard card, Func<PlayerCard, bool> useButtonShownPredicate)
        {
            _card = card;
            _useButtonShownPredicate = useButtonShownPredicate;
            // MostVisibleView follows the pager's position, so this records the opener only while
            // the pager has not yet slid to this popup.
            _returnView = UIBehaviourSingleton<NavigationController>.Instance.MostVisibleView.Type;
            upgradeReveal.gameObject.SetActive(false);
            UpdateContent();
        }

        public void OnUpgradeClicked()
        {
            var player = RootController.Instance.Player;
            // Read before LevelUp, so the coins spent are the cost the button showed.
            int cost = _card.UpgradeCostCoins;
            if (player.Coins < cost)
            {
                AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(Localization.Key("you_need_more_coins")));
                return;
            }

            // Kept to detect a level-up caused by AddXP and to give the alert both levels.
            int oldLevel = player.Level;
            player.SpendCoins(cost);
            _card.LevelUp();
            // LevelUp has already run, so the experience is that of the card's new level.
            player.AddXP(_card.Properties.GetXPGainAtLevel(_card.Level));

            upgradeReveal.gameObject.SetActive(true);
            upgradeReveal.SetData(_card.Properties, _card.Level);
            // Refreshing shows the next cost or, once the card cannot level up, hides the upgrade
            // button.
            UpdateContent();

            if (player.Level != oldLevel)
            {
                AlertController.Instance.Show<LevelupAlert>(alert => alert.Init(oldLevel, player.Level));
            }
        }

        public void OnUpgradeRevealClicked()
        {
            upgradeReveal.gameObject.SetActive(false);
        }

        public void OnUseClicked()
        {
            // Show returns the collection view whether it was already targeted or is newly
            // targeted, so the card reaches it while the pager slides.
            var collection = (BaseCardCollectionViewController)UIBehaviourSingleton<NavigationController>.Instance.Show(ViewType.CardCollection);
            collection.UseCard(_card);
        }

        public void OnBackClicked()
        {
            UIBehaviourSingleton<NavigationController>.Instance.Show(_returnView);
        }

        private void UpdateContent()
        {
            bool owned = RootController.Instance.Player.OwnsCard(_card.Name);
            // Unowned cards get no upgrade button and an empty progress bar.
            bool canUpgrade = owned && _card.CanLevelUp();

            cardName.SetOriginalText(CalrofenLocalizations.GetCardName(_card.Properties));
            description.SetOriginalText(CalrofenLocalizations.GetCardDescription(_card.Properties));
            cardPresenter.SetCard(_card.Properties, _card.Level, cardRoot.rect.width);
            progressBar.SetCard(owned ? _card : null);

            upgradeButton.gameObject.SetActive(canUpgrade);
            if (canUpgrade)
            {
                upgradeCostText.SetOriginalText(Localization.Integer(_card.UpgradeCostCoins));
            }
            // The predicate is asked again on each refresh, so it sees the card's new level.
            useButton.gameObject.SetActive(_useButtonShownPredicate(_card));
        }
    }
}
