/*
 * Shows a card's attack-direction arrows for a limited time. Init must run first: it hides all six
 * arrow images, picks the ones for the card's directions (mirrored for opponent cards) and sets
 * how long they stay visible. StartAttack then runs a coroutine that enables the picked arrows,
 * waits, and disables them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MELROREN.Model;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;

namespace MELROREN.Battle
{
    public class AttackDirectionArrows : MonoBehaviour
    {
        [SerializeField]
        private Image attackArrowNW;

        [SerializeField]
        private Image attackArrowN;

        [SerializeField]
        private Image attackArrowNE;

        [SerializeField]
        private Image attackArrowSE;

        [SerializeField]
        private Image attackArrowS;

        [SerializeField]
        private Image attackArrowSW;

        /// <summary>
        /// Arrows picked by the last Init; it stays empty until Init runs, so StartAttack before
        /// Init shows nothing.
        /// </summary>
        private List<Image> _attackArrows = new List<Image>();

        private float _arrowShowDurationSeconds;

        /// <summary>
        /// Non-null while the display coroutine runs, which lets StartAttack ignore overlapping
        /// calls.
        /// </summary>
        private IEnumerator _runningCoroutine;

        public void Init(bool isOpponentCard, BattleCard card)
        {
            HideAllArrows();
            _attackArrows.Clear();

            IList<CardProperties.Direction> attackDirections = card.OriginalCard.AttackDirections;

            // Opponent cards face the other way, so each direction uses the mirrored downward
            // arrow: Right maps to SW instead of NE, and Left maps to SE instead of NW.
            if (attackDirections.Contains(CardProperties.Direction.Right))
            {
                _attackArrows.Add(isOpponentCard ? attackArrowSW : attackArrowNE);
            }
            if (attackDirections.Contains(CardProperties.Direction.Middle))
            {
                _attackArrows.Add(isOpponentCard ? attackArrowS : attackArrowN);
            }
            if (attackDirections.Contains(CardProperties.Direction.Left))
            {
                _attackArrows.Add(isOpponentCard ? attackArrowSE : attackArrowNW);
            }

            // Clamps 0.7 between the attack duration and just under the attack speed. For example,
            // duration 0.5 and speed 1.0 give 0.7, while duration 1.2 and speed 2.0 give 1.2.
            _arrowShowDurationSeconds = Mathf.Clamp(0.7f, card.AttackDurationInSeconds, card.Properties.AttackSpeedInSeconds - 0.01f);
        }

        public void StartAttack()
        {
            // A call made while arrows are already showing is dropped and does not restart the
            // timer.
            if (_runningCoroutine != null)
                return;

            StartCoroutine(_runningCoroutine = CoShowAttackArrows());
        }

        private IEnumerator CoShowAttackArrows()
        {
            ShowAttackArrows(true);
            yield return new WaitForSeconds(_arrowShowDurationSeconds);
            ShowAttackArrows(false);

            _runningCoroutine = null;
        }

        private void ShowAttackArrows(bool show)
        {
            foreach (Image arrow in _attackArrows)
            {
                arrow.enabled = show;
            }
        }

        private void HideAllArrows()
        {
            attackArrowNE.enabled = false;
            attackArrowN.enabled = false;
            attackArrowNW.enabled = false;

            attackArrowSW.enabled = false;
            attackArrowS.enabled = false;
            attackArrowSE.enabled = false;
        }
    }
}
