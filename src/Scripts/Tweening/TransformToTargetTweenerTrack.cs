using UnityEngine;

namespace MELROREN.Tweening
{
    /// <summary>
    /// Moves a transform from the position of one transform to the position of another.
    /// </summary>
    public class TransformToTargetTweenerTrack : TweenerTrack
    {
        [SerializeField]
        private Transform target;

        [SerializeField]
        private Transform fromValue;

        [SerializeField]
        private Transform toValue;

        public void SetToValue(Transform value)
        {
            toValue = value;
        }

        public override void Apply(float position)
        {
            target.position = Vector3.Lerp(fromValue.position, toValue.position, curve.Evaluate(position));
        }
    }
}
