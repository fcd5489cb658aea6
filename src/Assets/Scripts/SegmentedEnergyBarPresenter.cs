/*
 * Shows a player's energy as a row of segments plus an optional number label. Initialize starts an
 * intro that fills segments one after another. An energy increase redraws at once, while a
 * decrease first plays a disappear effect on each segment from the old top down to the new one,
 * then redraws. _lastPlayerEnergy holds the energy seen at the last redraw, which is where the
 * decrease effect starts, and each redraw stops the intro.
 */
using System.Collections;
using MELROREN.Model;
using UnityEngine;
using TMPro;
using IXBERO.Localization;

namespace MELROREN.Battle
{
    public class SegmentedEnergyBarPresenter : MonoBehaviour
    {
        private const float SecondsBetweenDisappearAnimation = 0.1f;
        private const float InitializeAnimationDuration = 2f;

        [SerializeField] private TextMeshProUGUI text;

        [SerializeField] private EnergyBarSegment[] segments;

        private BattlePlayer _player;
        private float _lastPlayerEnergy;
        private IEnumerator _InitializeAnimation;

        public void Initialize(BattlePlayer player)
        {
            this._player = player;
            StartCoroutine(this._InitializeAnimation = InitializeAnimation((int)_player.CurrentEnergy));
        }

        public void OnEnergyIncreased()
        {
            UpdateSegments();
        }

        public void OnEnergyDecreased()
        {
            StartCoroutine(this.CoDisappearAnimation());
        }

        private void UpdateSegments()
        {
            TryStopInitializeAnimation();

            if (this.segments.Length != (int)this._player.MaxEnergy)
            {
                Debug.LogErrorFormat("The number of fill elements ({0}) doesn't match the player's maximum energy ({1}).", this.segments.Length, (int)this._player.MaxEnergy);
            }

            // Segments below the whole part are full, those above it are empty, and the one at it
            // gets the fractional part. With 3.4 energy, segments 0 to 2 are full, segment 3 is at
            // 0.4 and the rest are empty.
            int fullySegments = (int)this._player.CurrentEnergy;
            this._lastPlayerEnergy = this._player.CurrentEnergy;

            if(this.text != null)
            {
                this.text.SetOriginalText(Localization.Integer(fullySegments));
            }

            for (int i = 0; i < this.segments.Length; ++i)
            {
                EnergyBarSegment segment = this.segments[i];

                if (i < fullySegments)
                {
                    segment.SetFill(true, 1f);
                }
                else if (i > fullySegments)
                {
                    segment.SetFill(false, 0f);
                }
                else
                {
                    segment.SetFill(false, (_player.CurrentEnergy - fullySegments) / 1f);
                }
            }
        }

        private void TryStopInitializeAnimation()
        {
            if(this._InitializeAnimation != null)
            {
                StopCoroutine(_InitializeAnimation);
            }
        }

        private IEnumerator CoDisappearAnimation()
        {
            // The highest segment that was filled
            int lastHighestSegment = Mathf.Clamp(Mathf.FloorToInt(this._lastPlayerEnergy - 0.5f), 0, this.segments.Length - 1);
            // The highest one to be filled after the animation
            int currentHighestSegment = Mathf.Clamp(Mathf.FloorToInt(this._player.CurrentEnergy), 0, this.segments.Length - 1);

            // For example, after a redraw at 5 energy and a drop to 2.3, the start index is
            // floor(4.5) = 4 and the end index is 2, so segments 4, 3 and 2 disappear 0.1 s apart
            // before the redraw.
            for (int i = lastHighestSegment; i >= currentHighestSegment; --i)
            {
                EnergyBarSegment segment = this.segments[i];
                segment.Disappear();
                yield return new WaitForSeconds(SecondsBetweenDisappearAnimation);
            }

            this.UpdateSegments();

            yield return null;
        }

        private IEnumerator InitializeAnimation(int energy)
        {
            if (this.text != null)
            {
                this.text.SetOriginalText(Localization.Integer(0));
            }

            yield return new WaitForSeconds(InitializeAnimationDuration);

            // Two seconds are split across the segments to fill, so 4 energy gives 0.5 s each;
            // with 0 energy the division is infinite but the loop never runs.
            float timePerSegment = InitializeAnimationDuration / energy;

            for (int i = 0; i < energy && i < this.segments.Length; ++i)
            {
                float time = 0f;
                var segment = this.segments[i];

                while (time < timePerSegment)
                {
                    time += Time.deltaTime;
                    // full becomes true only on the frame a segment's time is used up, after which
                    // the label counts up by one.
                    bool full = time >= timePerSegment;
                    float percent = Mathf.Clamp(time / timePerSegment, 0f, 1f);
                    segment.SetFill(full, percent);

                    yield return null;
                }

                if (this.text != null)
                {
                    this.text.SetOriginalText(Localization.Integer(i + 1));
                }
            }

            UpdateSegments();
        }
    }
}
