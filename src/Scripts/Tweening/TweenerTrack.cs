using UnityEngine;

namespace MELROREN.Tweening
{
    /// <summary>
    /// A value that a Tweener animates: Apply sets it for a position from 0 (start) to 1 (end).
    /// </summary>
    public abstract class TweenerTrack : MonoBehaviour
    {
        /// <summary>
        /// The default is the straight line from (0,0) to (1,1), so Evaluate(p) returns p for any p
        /// from 0 to 1.
        /// </summary>
        [SerializeField]
        protected AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        public abstract void Apply(float position);
    }
}
