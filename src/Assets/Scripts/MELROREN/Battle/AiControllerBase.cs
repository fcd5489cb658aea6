/*
 * Base for a battle AI that follows one battle controller. It stays subscribed to the battle start
 * and end events for its whole lifetime. It subscribes to card deaths, opponent draws and opponent
 * card plays only between each battle's will-start and did-end events. At every battle start it
 * builds fresh AIProperties through the subclass, and subclasses react by overriding the Notify
 * hooks, which do nothing by default.
 */
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Battle
{
    public abstract class AiControllerBase : MonoBehaviour
    {
        public AIProperties Properties { get; protected set; }
        [SerializeField]
        protected BattleControllerBase battleController;

        private void Awake()
        {
            // ReferenceEquals skips Unity's overloaded null check, so a destroyed controller that
            // is still assigned counts as present here.
            if (!ReferenceEquals(battleController, null))
            {
                battleController.OnBattleWillStartEvent += OnBattleWillStart;
                battleController.OnBattleDidStartEvent += OnBattleDidStart;
                battleController.OnBattleDidEndEvent += OnBattleDidEnd;
            }
        }

        private void OnDestroy()
        {
            if (!ReferenceEquals(battleController, null))
            {
                battleController.OnBattleWillStartEvent -= OnBattleWillStart;
                battleController.OnBattleDidStartEvent -= OnBattleDidStart;
                battleController.OnBattleDidEndEvent -= OnBattleDidEnd;
            }
        }

        public virtual void SetEnabled(bool enabled)
        {
        }

        /// <summary>
        /// Overrides must call this base method, or Properties and the per-battle subscriptions are
        /// never set up. The matching base OnBattleDidEnd removes them; without it, the next battle
        /// start would attach duplicate handlers.
        /// </summary>
        public virtual void OnBattleWillStart()
        {
            Properties = CreateAiProperties();
            battleController.OnCardsDiedEvent += OnCardsDied;
            battleController.OnOpponentDrewCardEvent += NotifyCardDrawn;
            battleController.OnOpponentCardPlayedEvent += NotifyCardPlayed;
        }

        public virtual void OnBattleDidStart()
        {
        }

        public virtual void OnBattleDidEnd()
        {
            battleController.OnCardsDiedEvent -= OnCardsDied;
            battleController.OnOpponentDrewCardEvent -= NotifyCardDrawn;
            battleController.OnOpponentCardPlayedEvent -= NotifyCardPlayed;
        }

        public virtual void NotifyCardDrawn(int handIndex)
        {
        }

        public virtual void NotifyCardPlayed(int tableIndex)
        {
        }

        public virtual void NotifyEnergyIncreased()
        {
        }

        public virtual void NotifyOwnCardDefeated(int tableIndex)
        {
        }

        /// <summary>
        /// Each death whose Player is the very object held as the controller's Opponent is
        /// forwarded as one NotifyOwnCardDefeated call with its table index; all other deaths are
        /// ignored.
        /// </summary>
        private void OnCardsDied(List<CardDiedEvent> cardsDied)
        {
            foreach (var cardDied in cardsDied)
            {
                if (ReferenceEquals(cardDied.Player, battleController.Opponent))
                {
                    NotifyOwnCardDefeated(cardDied.TableIndex);
                }
            }
        }

        protected abstract AIProperties CreateAiProperties();
    }
}
