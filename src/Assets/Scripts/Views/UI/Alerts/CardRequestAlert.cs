/*
 * Shows a selectable list of the player's cards and sends a request for the one picked. SetData
 * rebuilds the card objects from the prefab and gives each RequestCardPresenter a reference back
 * to this alert, so a tapped card can call SelectCard. It then clears the selection, which
 * disables the OK button. SelectCard works as a toggle and keeps the OK button enabled only while
 * a card is selected. OnOkClicked sends the selected card's name through the feed controller and
 * then hides the alert.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class CardRequestAlert : Alert
    {
        [SerializeField] private UICardPresenter cardPrefab = null;
        [SerializeField] private Transform cardsParent = null;
        [SerializeField] private ScrollRect scrollRect = null;
        [SerializeField] private Button okButton = null;

        /// <summary>
        /// Every card object created by the last SetData, kept so the next call can destroy them.
        /// </summary>
        private List<GameObject> _cardObjects = new List<GameObject>();
        /// <summary>
        /// Null when nothing is selected; the OK button is interactable only while this is
        /// non-null.
        /// </summary>
        private RequestCardPresenter _selectedPresenter;

        public event Action OnRequestSent;

        public void SetData(List<PlayerCard> cards)
        {
            // Remove old card GameObjects.
            for (int i = _cardObjects.Count - 1; i >= 0; i--)
            {
                Destroy(_cardObjects[i]);
            }

            _cardObjects.Clear();

            // Make new ones.
            for (int i = 0; i < cards.Count; i++)
            {
                var obj = Instantiate(cardPrefab.gameObject);
                _cardObjects.Add(obj);
                obj.transform.SetParent(cardsParent, false);

                // The list was cleared and one object is added per iteration, so index i is the
                // object just created.
                var presenter = _cardObjects[i].GetComponent<RequestCardPresenter>();
                if (presenter == null)
                {
                    Debug.LogError("[CardsAlert] RequestCardPresenter component is missing on card prefab.");
                }
                else
                {
                    // Passing this lets the presenter report taps back through SelectCard.
                    presenter.SetCard(cards[i], this);
                }
            }

            // A normalized position of 1 scrolls the list to the top.
            scrollRect.verticalNormalizedPosition = 1f;
            SelectCard(null);
        }

        /// <summary>
        /// Only clears the old highlight; it never marks the new presenter as selected.
        /// </summary>
        public void SelectCard(RequestCardPresenter presenter)
        {
            // Deselect previous.
            if (_selectedPresenter != null)
            {
                _selectedPresenter.SetSelected(false);
                // Picking the already selected card again deselects it. The recursive call with
                // null clears the field and disables OK.
                if (_selectedPresenter == presenter)
                {
                    SelectCard(null);
                    return;
                }
            }

            _selectedPresenter = presenter;
            okButton.interactable = _selectedPresenter != null;
        }

        public void OnOkClicked()
        {
            // Dereferences the selection, so this relies on the OK button being disabled while
            // nothing is selected.
            RootController.Instance.GameSparksControllerForever.FeedController
                .NotifyCardRequested(_selectedPresenter.Card.Name, OnRequestSent);

            // Hides immediately, without waiting for OnRequestSent to fire.
            Hide();
        }
    }
}
