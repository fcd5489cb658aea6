/*
 * Lights the markers around a card that show where it attacks and heals, from two lists of
 * directions. Init picks one of two fixed mappings by owner. A player's card lights the northern
 * markers, with Left, Middle and Right on NW, N and NE. An opponent's card is mirrored onto the
 * southern markers, with Left on SE and Right on SW. Heal directions use the east and west
 * markers, also swapped for the opponent.
 */
using System.Collections.Generic;

namespace MELROREN.Battle
{
    using Properties;
    using UnityEngine;

    public class CardDirectionMarkers : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer attackMarkerN;
        [SerializeField]
        private MeshRenderer attackMarkerNE;
        [SerializeField]
        private MeshRenderer attackMarkerE;
        [SerializeField]
        private MeshRenderer attackMarkerSE;
        [SerializeField]
        private MeshRenderer attackMarkerS;
        [SerializeField]
        private MeshRenderer attackMarkerSW;
        [SerializeField]
        private MeshRenderer attackMarkerW;
        [SerializeField]
        private MeshRenderer attackMarkerNW;
        /// <summary>
        /// Each branch sets all eight markers, so a repeat call replaces the earlier state. Both
        /// lists must be non-null, since Contains is called on them.
        /// </summary>
        public void Init(bool isOpponentCard, List<CardProperties.Direction> attackDirections, List<CardProperties.Direction> healDirections)
        {
            if (isOpponentCard)
            {
                attackMarkerN.enabled = false;
                attackMarkerNE.enabled = false;
                // For the opponent, a heal to the Left lights E, and one to the Right lights W.
                // The player branch below maps them the other way round.
                attackMarkerE.enabled = healDirections.Contains(CardProperties.Direction.Left);
                attackMarkerSE.enabled = attackDirections.Contains(CardProperties.Direction.Left);
                attackMarkerS.enabled = attackDirections.Contains(CardProperties.Direction.Middle);
                attackMarkerSW.enabled = attackDirections.Contains(CardProperties.Direction.Right);
                attackMarkerW.enabled = healDirections.Contains(CardProperties.Direction.Right);
                attackMarkerNW.enabled = false;
            }
            else
            {
                attackMarkerN.enabled = attackDirections.Contains(CardProperties.Direction.Middle);
                attackMarkerNE.enabled = attackDirections.Contains(CardProperties.Direction.Right);
                attackMarkerE.enabled = healDirections.Contains(CardProperties.Direction.Right);
                attackMarkerSE.enabled = false;
                attackMarkerS.enabled = false;
                attackMarkerSW.enabled = false;
                attackMarkerW.enabled = healDirections.Contains(CardProperties.Direction.Left);
                attackMarkerNW.enabled = attackDirections.Contains(CardProperties.Direction.Left);
            }
        }
    }
}
