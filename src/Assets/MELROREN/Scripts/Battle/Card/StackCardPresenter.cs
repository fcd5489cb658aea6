/*
 * Shows one player card on the stack. SetData stores the card and passes its properties and
 * texture to the 3D card view. PlayTakeCardAnimation fires the take-card trigger on the animator.
 */
namespace MELROREN.Battle.Card
{
    using Model;
    using MELROREN.UI;
    using UnityEngine;

    public class StackCardPresenter : MonoBehaviour
    {
        [SerializeField]
        private Generic3DCardPresenter cardPresenter;

        [SerializeField]
        private Animator animator;

        private PlayerCard _card;

        // Update is called once per frame
        protected void Update()
        {
            if (_card == null)
            {
                return;
            }
        }

        public void SetData(PlayerCard data, Texture cardTexture)
        {
            _card = data;
            // Null data clears the stored card but does not reset the 3D view.
            if (data == null)
            {
                return;
            }

            cardPresenter.SetCard(_card.Properties, cardTexture);
        }

        public void PlayTakeCardAnimation()
        {
            // This string must match a trigger parameter in the animator controller.
            animator.SetTrigger("PlayerTakesCard");
        }
    }
}
