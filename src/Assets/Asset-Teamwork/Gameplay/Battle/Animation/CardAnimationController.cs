/*
 * Lets a spawned animation object report its end: OnAnimationEnded passes this controller to every
 * subscriber, then destroys the object when destroyWhenFinished is set.
 */
using UnityEngine;

namespace MELROREN
{
    public class CardAnimationController : MonoBehaviour
    {
        public delegate void AnimationEndedHandler(CardAnimationController animController);
        
        [SerializeField]
        private bool destroyWhenFinished = true;

        public AnimationEndedHandler OnAnimationEndedEvent;

        public void OnAnimationEnded()
        {
            if (OnAnimationEndedEvent != null)
            {
                OnAnimationEndedEvent(this);
            }

            if (destroyWhenFinished)
            {
                Destroy(gameObject);
            }
        }
    }
}
