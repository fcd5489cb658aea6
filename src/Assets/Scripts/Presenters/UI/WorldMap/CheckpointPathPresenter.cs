/*
 * Draws a path between two checkpoint markers by rotating, moving and resizing this Image so that
 * it spans from the start marker's position to the finish marker's. SetConnects must run before
 * StartAnimation. StartAnimation compares the finish checkpoint with its territory's current
 * checkpoint. A path to a checkpoint beyond the current one is hidden, a path to the current one
 * grows over time in a coroutine, and a path to a lower one is drawn at full length at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MELROREN.UI.WorldMap
{
    [RequireComponent(typeof(Image))]
    public class CheckpointPathPresenter : UIBehaviour
    {
        /// <summary>
        /// Multiplies the sprite's rect height to give the path's thickness in sizeDelta units.
        /// </summary>
        [SerializeField]
        private float pathWidthFactor = 1f;

        [SerializeField]
        private float animationTimeInSeconds = 2f;

        private CheckpointPresenter _start;
        private CheckpointPresenter _finish;

        private Image _image;

        protected override void Awake()
        {
            base.Awake();
            _image = GetComponent<Image>();
        }

        public void SetConnects(CheckpointPresenter start, CheckpointPresenter finish)
        {
            _start = start;
            _finish = finish;
        }

        public void StartAnimation()
        {
            if (_start == null || _finish == null)
            {
                Debug.LogWarning("Please properly call SetConnects before StartAnimation.");
                return;
            }

            //Not fully completed territory
            if (_finish.Data.CheckpointIndex > _finish.Data.GetTerritory().CurrentCheckpoint)
            {
                // A finish checkpoint beyond the territory's current one has not been reached, so
                // its path is hidden.
                gameObject.SetActive(false);
                return;
            }

            //Current checkpoint (starting points)
            if (_finish.Data.CheckpointIndex == _finish.Data.GetTerritory().CurrentCheckpoint)
            {
                // Passes transforms rather than positions, so every frame of the animation reads
                // the markers' live positions.
                StartCoroutine(AnimatedConnectPoints(_start.transform, _finish.transform));
                return;
            }

            //Lower checkpoints since our checkpoints are sorted
            ConnectPoints(_start.transform.position, _finish.transform.position);
        }

        private void ConnectPoints(Vector3 worldPos0, Vector3 worldPos1)
        {
            var rt = (RectTransform)transform;

            var vecDif = worldPos1 - worldPos0;
            // Converts the world-space gap into this rect's local space, so the length is in the
            // same units as sizeDelta.
            var distance = rt.InverseTransformVector(vecDif).magnitude;
            // Gives the angle from the x axis, so the rect's width runs along the path; for
            // example, a gap of (0, 5) gives 90 degrees.
            var rotation = Mathf.Atan2(vecDif.y, vecDif.x);

            //scaling with distance
            rt.rotation = Quaternion.AngleAxis(rotation * Mathf.Rad2Deg, Vector3.forward);
            // Puts the rect at the midpoint, so with a centered pivot it reaches half the length
            // toward each end.
            rt.position = worldPos0 + (vecDif * 0.5f);
            rt.sizeDelta = new Vector3(distance, _image.sprite.rect.height * pathWidthFactor);
            rt.localScale = Vector3.one;
        }

        private System.Collections.IEnumerator AnimatedConnectPoints(Transform worldPos0, Transform worldPos1)
        {
            // Uses wall-clock time from DateTime, so the animation does not follow Time.timeScale.
            var startTime = DateTime.Now;
            var endTime = DateTime.Now.AddSeconds(animationTimeInSeconds);
            var curTime = startTime;

            // Starts at zero length, so the path does not show at full length before the first
            // frame.
            ConnectPoints(worldPos0.position, worldPos0.position);
            while (curTime < endTime)
            {
                // The end point moves by the elapsed fraction; with animationTimeInSeconds at 2,
                // after 1 second the path reaches halfway to the finish.
                ConnectPoints(worldPos0.position, Vector3.Lerp(worldPos0.position, worldPos1.position, (float)((curTime - startTime).TotalSeconds / animationTimeInSeconds)));
                yield return null;
                curTime = DateTime.Now;
            }

            // The loop ends before the fraction reaches exactly 1, so this sets the exact final
            // length.
            ConnectPoints(worldPos0.position, worldPos1.position);

            yield break;
        }
    }
}
