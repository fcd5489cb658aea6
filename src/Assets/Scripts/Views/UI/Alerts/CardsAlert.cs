/*
 * Shows a named player's cards in a scrolling list and can pad it with placeholder cards. SetData
 * destroys the previous objects, creates a card presenter for each real card and an unknown-card
 * prefab for each remaining slot, scrolls to the top and sets the title to the player name.
 */
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.Model;
using TMPro;
using IXBERO.Core.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class CardsAlert : Alert
    {
        [SerializeField] private UICardPresenter cardPrefab = null;
        [SerializeField] private GameObject unknownCardPrefab = null;
        [SerializeField] private Transform cardsParent = null;
        [SerializeField] private ScrollRect scrollRect = null;
        [SerializeField] private TextMeshProUGUI title = null;

        private List<GameObject> _cardObjects = new List<GameObject>();

        public void SetData(string playerName, List<PlayerCard> cards, int minimalCards = 0)
        {
            // Slot count is the larger of the real card count and minimalCards. For example, 3
            // cards with minimalCards 5 give 5 slots, the last 2 being placeholders; null cards
            // give minimalCards placeholders.
            int cardCount = Mathf.Max(cards != null ? cards.Count : 0, minimalCards);

            // Remove old card GameObjects.
            for (int i = _cardObjects.Count - 1; i >= 0; i--)
            {
                Destroy(_cardObjects[i]);
            }

            _cardObjects.Clear();

            // Make new ones.
            for (int i = 0; i < cardCount; i++)
            {
                // Real cards fill the first slots; every later index, or every index when cards is
                // null, gets a placeholder.
                if (cards != null && i < cards.Count)
                {
                    var obj = Instantiate(cardPrefab.gameObject);
                    _cardObjects.Add(obj);
                    obj.transform.SetParent(cardsParent, false);

                    // Both branches add exactly one object per iteration, so _cardObjects[i] is
                    // the object just created.
                    var presenter = _cardObjects[i].GetComponent<UICardPresenter>();
                    if (presenter == null)
                    {
                        Debug.LogError("[CardsAlert] UICardPresenter component is missing on card prefab.");
                    }
                    else
                    {
                        presenter.SetCard(cards[i]);
                    }
                }
                else
                {
                    // Placeholders get no presenter setup; they are only instantiated and
                    // parented.
                    var obj = Instantiate(unknownCardPrefab);
                    _cardObjects.Add(obj);
                    obj.transform.SetParent(cardsParent, false);
                }
            }

            scrollRect.verticalNormalizedPosition = 1f;

            title.text = playerName;
        }
    }
}
