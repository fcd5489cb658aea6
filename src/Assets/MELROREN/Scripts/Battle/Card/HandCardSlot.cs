/*
 * Creates one card from the prefab when the slot wakes. Its HandCardPresenter is then reachable
 * through Card.
 */
namespace MELROREN.Battle.Card
{
    using UnityEngine;

    public class HandCardSlot : MonoBehaviour
    {
        [SerializeField]
        private GameObject cardPrefab;

        public HandCardPresenter Card { get; private set; }

        private void Awake()
        {
            var cardObject = Instantiate(cardPrefab);
            // Passing false keeps the prefab's local layout relative to the slot.
            cardObject.transform.SetParent(transform, false);
            Card = cardObject.GetComponent<HandCardPresenter>();
        }
    }
}
