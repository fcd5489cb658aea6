/*
 * Extends the collection card with an upgrade button, a one-shot new-card animation with rays, and
 * a live refresh when the shown card changes level. SetCard subscribes to the card's
 * LevelChangedEvent, and UnSubscribe removes that handler. The animation runs as a coroutine whose
 * handle doubles as the is-playing flag.
 */
using System.Collections;
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;

namespace MELROREN.UI
{
    public class CollectionCardPresenter : BaseCollectionCardPresenter
    {
        #pragma warning disable 0649 // Disabled as warning because linter can't tell that field is assigned in the editor
        [SerializeField, Header("CollectionCard properties")]
        UnityEngine.GameObject upgradeButton;
        [SerializeField]
        UnityEngine.Animation newCardAnimation;
        [SerializeField]
        CardRaysPresenter rays;

        /// <summary>
        /// Non-null only while the new-card coroutine is running; the coroutine sets it back to
        /// null at its end.
        /// </summary>
        IEnumerator _newCardRoutine = null;

        public bool IsPlayingNewCardAnimation => _newCardRoutine != null;

        public override void SetCard(PlayerCard card)
        {
            base.SetCard(card);
            Card.LevelChangedEvent += OnCardLevelChanged;
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            if (Card != null)
            {
                // The null check allows UnSubscribe to run before any card has been set.
                Card.LevelChangedEvent -= OnCardLevelChanged;
            }

        }

        public void PlayNewCardAnimation()
        {
            // A restart stops the running coroutine. That interrupted run never reaches its
            // FadeOut, and the new run calls FadeIn again.
            if (_newCardRoutine != null)
            {
                StopCoroutine(_newCardRoutine);
            }
            // The enumerator is stored before StartCoroutine runs it, so IsPlayingNewCardAnimation
            // is already true when this call returns.
            StartCoroutine(_newCardRoutine = CoNewCardAnimation());
        }

        public void OpenMenu(bool useButtonOn, bool infoButtonOn, bool upgradeButtonOn) {
            // Calls the two-flag base overload, then sets the upgrade button, which only this
            // subclass has.
            OpenMenu(useButtonOn, infoButtonOn);

            upgradeButton.SetActive(upgradeButtonOn);
        }

        public override void CloseMenu()
        {
            base.CloseMenu();
            upgradeButton.SetActive(false);
        }

        public void OnUpgradeClicked()
        {
            parentView.OpenCardPopup(this);
        }

        IEnumerator CoNewCardAnimation()
        {
            newCardAnimation.Play();
            rays.FadeIn();
            rays.SkipFadeInDelay();

            // Waits for the clip's length, so the rays fade out when the animation ends.
            yield return new WaitForSeconds(newCardAnimation.clip.length);

            rays.FadeOut();

            _newCardRoutine = null;
        }

        void OnCardLevelChanged(PlayerCard card, int from, int to)
        {
            // A level change redraws traits and properties, and SetProperties also sets the rays'
            // rarity again.
            SetTraits();
            SetProperties();
        }

        protected override void SetProperties()
        {
            base.SetProperties();
            rays.SetRarity(Card.Rarity);
        }
    }
}
