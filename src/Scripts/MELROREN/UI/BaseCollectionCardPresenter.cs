/*
 * Shows one card in a collection screen and passes its clicks on to the collection view given to
 * Init. SetCard binds a player card. It swaps the progress subscription from the previous card to
 * this one, reads once whether the player owns the card, and fills the picture, frame, lock,
 * traits and labels. After that, a progress change on the card only refreshes the progress bar.
 * ToggleDpsIcon switches the damage label between attack and damage per second, and redraws at
 * once if a card is bound. OnDestroy drops the subscription.
 */
using IXBERO.Localization;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// A card of a collection screen: its picture, frame, level, stats, traits and progress, locked when the player has
    /// not found it, and a menu (use, info) that opens when the card is selected. Clicks go to the collection screen.
    /// </summary>
    public class BaseCollectionCardPresenter : MonoBehaviour
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that field is assigned in the editor
        [SerializeField, Header("Card")]
        protected Image frontImage;
        [SerializeField]
        protected Image frame;
        [SerializeField]
        protected CardFrameImages cardFrameImages;
        [SerializeField]
        protected Sprite emptyFrame;
        [SerializeField]
        protected CardProgressBar progressBar;
        [SerializeField]
        protected GameObject lockOverlay;
        [SerializeField]
        protected Material availableMaterial;
        [SerializeField]
        protected Material unavailableMaterial;
        [SerializeField]
        protected TraitIconController _traitIconController;
        [SerializeField]
        protected bool canBeClicked = true;

        [SerializeField, Header("Labels")]
        protected GameObject levelLabelRoot;
        [SerializeField]
        protected TextMeshProUGUI levelLabel;
        [SerializeField]
        protected GameObject energyPropertyLabelRoot;
        [SerializeField]
        protected TextMeshProUGUI energyLabel;
        [SerializeField]
        protected GameObject healthDamagePropertiesLabelRoot;
        [SerializeField]
        protected TextMeshProUGUI healthLabel;
        [SerializeField]
        protected TextMeshProUGUI damageLabel;
        [SerializeField]
        protected GameObject dpsIcon;

        [SerializeField, Header("Menu")]
        protected GameObject menu;
        [SerializeField]
        protected GameObject useButton;
        [SerializeField]
        protected GameObject infoButton;
        #pragma warning restore 0649

        protected BaseCardCollectionViewController parentView;
        protected bool playerOwnsCard;
        private bool _showDps;

        public PlayerCard Card { get; protected set; }

        public bool PlayerOwnsCard => playerOwnsCard;

        public bool CanBeClicked => canBeClicked;

        public void Init(BaseCardCollectionViewController view)
        {
            parentView = view;
        }

        public virtual void SetCard(PlayerCard card)
        {
            // Unsubscribing before Card is replaced takes the handler off the previous card, so a
            // reused presenter stops hearing that card's progress events.
            UnSubscribe();
            Card = card;
            Card.ProgressChangedEvent += OnCardProgressChanged;
            // Ownership is read only here. It drives the material, lock overlay, label visibility
            // and progress bar, and it stays stale until SetCard runs again.
            playerOwnsCard = RootController.Instance.Player.OwnsCard(card.Name);

            frontImage.enabled = true;
            frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(card.Properties.SpriteIdentifier);
            frontImage.material = playerOwnsCard ? availableMaterial : unavailableMaterial;
            // GetFrameImage(true) reads Card.Rarity, so it must come after Card is assigned.
            frame.sprite = GetFrameImage(true);
            lockOverlay.SetActive(!playerOwnsCard);

            SetTraits();
            SetProperties();
        }

        public void OpenMenu(bool useButtonOn, bool infoButtonOn)
        {
            menu.SetActive(true);
            useButton.SetActive(useButtonOn);
            infoButton.SetActive(infoButtonOn);
        }

        public virtual void CloseMenu()
        {
            menu.SetActive(false);
        }

        public void ToggleDpsIcon(bool show)
        {
            // The flag is kept so later SetProperties calls keep the chosen damage mode. The
            // redraw is skipped before any card is set, because SetProperties reads Card.
            _showDps = show;
            dpsIcon.SetActive(show);
            if (Card != null)
            {
                SetProperties();
            }
        }

        public void SetTraits()
        {
            _traitIconController.Initialize(Card.Properties, Card.Level, false);
        }

        public void SetLevelLabel()
        {
            // The text is the localized word for level with its first letter raised, then the
            // level, e.g. "Level 3".
            levelLabel.SetOriginalText(Localization.Format("{0} {1}", Localization.FirstCharToUpper(Localization.Key("level")), Localization.Integer(Card.Level)));
        }

        public bool ShouldShowProgress()
        {
            // Progress shows only for owned cards below max level. An unowned card or a maxed card
            // hides it.
            return playerOwnsCard && !Card.ReachedMaxLevel;
        }

        public Sprite GetFrameImage(bool hasCard)
        {
            return hasCard ? cardFrameImages.GetFrameImage2D(Card.Rarity) : emptyFrame;
        }

        // Click handlers

        public void OnCardClicked()
        {
            // parentView is only set by Init, so Init must run before any click reaches this
            // presenter.
            parentView.OnCardClicked(this);
        }

        public void OnUseClicked()
        {
            parentView.UseCard(Card);
        }

        public void OnInfoClicked()
        {
            parentView.OpenCardPopup(this);
        }

        protected virtual void SetProperties()
        {
            // These roots are hidden for unowned cards, but their texts are still filled below, so
            // they are correct if the roots are shown later.
            levelLabelRoot.SetActive(playerOwnsCard);
            energyPropertyLabelRoot.SetActive(playerOwnsCard);
            healthDamagePropertiesLabelRoot.SetActive(playerOwnsCard);

            SetLevelLabel();
            energyLabel.SetOriginalText(Localization.Integer(Card.EnergyCost));
            healthLabel.SetOriginalText(Localization.Integer(Card.Health));
            // With DPS on, the label shows damage per second with one decimal, e.g. 12.5;
            // otherwise it shows the whole attack value.
            damageLabel.SetOriginalText(_showDps ? Localization.Float(Card.DamagePerSecond, 1) : Localization.Integer(Card.Attack));

            // The bar gets the card before its visibility is set, so it can draw this card's
            // progress.
            progressBar.SetCard(Card);
            progressBar.SetProgressBar(ShouldShowProgress());
        }

        protected virtual void UnSubscribe()
        {
            if (Card != null)
            {
                Card.ProgressChangedEvent -= OnCardProgressChanged;
            }
        }

        /// <summary>
        /// The card can outlive this component, so the handler is removed here to keep it from
        /// calling into a destroyed presenter.
        /// </summary>
        protected void OnDestroy()
        {
            UnSubscribe();
        }

        private void OnCardProgressChanged()
        {
            // Only the bar's visibility is refreshed; level and stat labels stay as drawn until
            // SetProperties runs.
            progressBar.SetProgressBar(ShouldShowProgress());
        }
    }
}
