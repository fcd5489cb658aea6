/*
 * Makes an object hover around its starting local position by adding hoverOffset scaled by a curve
 * that loops over the time of the curve's last key.
 */
using UnityEngine;

namespace IXBERO.AlertSystem.Animation
{
    public class HoverAnimation : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve curve;

        [SerializeField]
        private Vector3 hoverOffset;

        private Vector3 initial;

        private void Start()
        {
            initial = transform.localPosition;
        }

        private void Update()
        {
            transform.localPosition = initial + (hoverOffset * curve.Evaluate(Time.time % curve.keys[curve.length - 1].time));
        }
    }
}
