using UnityEngine;

namespace MELROREN.Tweening
{
    /// <summary>
    /// Plays its tracks from position 0 to 1 (or back) over its duration, and fires FinishedPlaying at the end.
    /// </summary>
    public class Tweener : MonoBehaviour
    {
        public delegate void FinishedPlayingEventHandler(Tweener tweener);

        public event FinishedPlayingEventHandler FinishedPlaying;

        [SerializeField]
        private float duration = 1f;

        [SerializeField]
        private bool playOnEnable;

        [SerializeField]
        private TweenerTrack[] tracks = new TweenerTrack[0];

        private float _position;
        private bool _reverse;
        private float _speed = 1f;

        public bool IsPlaying { get; private set; }

        private void OnEnable()
        {
            if (playOnEnable)
            {
                Play();
            }
        }

        /// <summary>
        /// Plays from the start, or from the end backwards when reverse is set.
        /// </summary>
        public void Play(bool reverse = false, float speed = 1f)
        {
            _reverse = reverse;
            _speed = speed;
            Reset(reverse);
            IsPlaying = true;
        }

        /// <summary>
        /// Plays unless it is already playing and not forced; a negative direction plays backwards.
        /// </summary>
        public void PlayIfNeeded(bool force, float direction)
        {
            if (IsPlaying && !force)
            {
                return;
            }

            Play(direction < 0f, Mathf.Abs(direction));
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void StopIfNeeded()
        {
            if (IsPlaying)
            {
                Stop();
            }
        }

        /// <summary>
        /// Sets the tracks to the start, or to the end when toEnd is set.
        /// </summary>
        public void Reset(bool toEnd = false)
        {
            _position = toEnd ? 1f : 0f;
            Apply();
        }

        public void StopAndReset(bool toEnd)
        {
            Stop();
            Reset(toEnd);
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            float step = duration > 0f ? _speed * Time.deltaTime / duration : 1f;
            _position = Mathf.Clamp01(_position + (_reverse ? -step : step));
            Apply();

            if (_position == (_reverse ? 0f : 1f))
            {
                IsPlaying = false;
                if (FinishedPlaying != null)
                {
                    FinishedPlaying(this);
                }
            }
        }

        private void Apply()
        {
            foreach (var track in tracks)
            {
                track.Apply(_position);
            }
        }
    }
}
