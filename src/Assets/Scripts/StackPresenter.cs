/*
 * Shows a stack of cards in a fixed set of slots, with slot 0 as the top card.
 */
using MELROREN.Battle.Card;
using MELROREN.Model;
using UnityEngine;

namespace MELROREN.Battle
{
    public class StackPresenter : MonoBehaviour
    {
        [SerializeField] private StackCardSlot[] cardPresenters;

        public struct StackEntry
        {
            public PlayerCard card;
            public Texture frontTexture;
        }

        public StackCardSlot TopSlot => this.cardPresenters.Length == 0 ? null : this.cardPresenters[0];


        /// <summary>
        /// Entries fill slots in order; entries beyond the slot count are dropped and leftover
        /// slots are hidden. With three slots, five entries show only the first three, and two
        /// entries hide slot 2.
        /// </summary>
        public void SetData(StackEntry[] cards)
        {
            int i;

            for(i = 0; i < cards.Length; i++)
            {
                if(i >= this.cardPresenters.Length)
                {
                    break;
                }
                StackCardSlot cardSlot = this.cardPresenters[i];
                cardSlot.gameObject.SetActive(true);
                cardSlot.Card.SetData(cards[i].card, cards[i].frontTexture);
            }

            for(; i < this.cardPresenters.Length; i++)
            {
                this.cardPresenters[i].gameObject.SetActive(false);
            }
        }

        public void PlayTakeCardAnimation()
        {
            // The take animation plays only when a top slot exists and is active in the hierarchy,
            // so an empty stack does nothing.
            if(this.TopSlot != null && this.TopSlot.gameObject.activeInHierarchy)
            {
                this.TopSlot.Card.PlayTakeCardAnimation();
            }
        }
    }
}
