/*
 * Drives a computer opponent in a card battle by deciding, after randomised delays, which hand
 * card to play into which table slot. Battle callbacks such as energy gains, draws, plays and
 * defeats update local availability arrays and re-trigger a single pending decision coroutine.
 * Each decision filters playable cards by energy not yet reserved and by the signature-card rule,
 * then tries a fixed chain of heuristics in priority order. A chosen play is reserved at once and
 * carried out after a simulated swipe delay; if the battle rejects it, the reservation is undone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Controller;
using MELROREN.Utilities;

namespace MELROREN.Battle
{
    public class AiControllerRegular : AiControllerBase
    {
		// the AI doesn't know more yet than what it can deduce from the scheduled cards to play
		private int _scheduledEnergyUsage = 0;
		/// <summary>
		/// Whole-number energy seen at the last check, so that energy ticks only trigger a new
		/// decision when the floored value changes.
		/// </summary>
		private int _lastKnownEnergyLevel;

		private string _signatureCard;
		/// <summary>
		/// When true and the signature card is in hand, only that card counts as playable; it is
		/// re-rolled each time the signature card is drawn.
		/// </summary>
		private bool _playSignatureCardOnly;

		/// <summary>
		/// The pending delayed decision; non-null means one is already waiting, which keeps at most
		/// one decision loop alive.
		/// </summary>
		private IEnumerator _playCardsCoroutine;

		protected BattlePlayer _aiPlayer;
		protected BattlePlayer _humanPlayer;

		#region Main
		protected bool _isEnabled = true;

		/// <summary>
		/// Indexed like the AI's hand and table; false means empty or already reserved by a
		/// scheduled play, not only occupied.
		/// </summary>
		protected bool[] _handCardAvailable = new bool[0];
		protected bool[] _tableSlotAvailable = new bool[0];

        private float ReactionTime
        {
            get
            {
                // Unity's float Random.Range includes both bounds, so each read yields a fresh
                // delay between the configured limits.
                return UnityEngine.Random.Range(Properties.MinReactionTime, Properties.MaxReactionTime);
            }
        }
        private float SwipeTime
        {
            get
            {
                return UnityEngine.Random.Range(Properties.MinSwipeTime, Properties.MaxSwipeTime);
            }
        }

		/// <summary>
		/// Counts every unavailable slot, so slots reserved for a play that has not happened yet
		/// also count as used.
		/// </summary>
		protected int UsedTableSlots
        {
			get
			{
				int s = 0;
				for (int i = 0, iend = _tableSlotAvailable.Length; i < iend; i++)
				{
					if (!_tableSlotAvailable[i]) s++;
				}
                return s;
			}
		}

        protected override AIProperties CreateAiProperties()
        {
            return new AIPropertiesRegular();
        }

        public override void OnBattleWillStart()
		{
			base.OnBattleWillStart();

			_aiPlayer = battleController.Opponent;
			_humanPlayer = battleController.Player;

			// The signature-card checks only log errors and never stop the battle; a missing card
			// just leaves the AI without a signature rule.
			if (battleController is BattleControllerCheckpoint)
			{
				int territoryIndex = (battleController as BattleControllerCheckpoint).CheckPoint.TerritoryIndex;

                _signatureCard = new CampaignProperties().GetSignatureCardInTerritory(territoryIndex);

                if (string.IsNullOrEmpty(_signatureCard))
                {
                    Debug.LogErrorFormat("Territory {0} didn't return a signature card.", territoryIndex);
                }
                else if (!_aiPlayer.Stack.Contains(x => x.Name == _signatureCard) && !_aiPlayer.Hand.Contains(x => x!=null && x.Name == _signatureCard))
                {
                    Debug.LogErrorFormat("The AI at arena {0} of territory {1} doesn't have the signature card in its stack or in its hand. Stack: {2}, hand: {3}, signature card: {4}",(battleController as BattleControllerCheckpoint).CheckPoint.CheckpointIndex,territoryIndex,StackToString(_aiPlayer.Stack),StackToString(_aiPlayer.Hand),_signatureCard);
                }
                else if (_aiPlayer.Stack[0].Name != _signatureCard && !_aiPlayer.Hand.Contains(x => x != null && x.Name == _signatureCard))
                {
                    Debug.LogErrorFormat("The AI doesn't have the signature card of territory {0} on top of its stack and it is not present in its hand.", territoryIndex);
                }
            }

			// Every slot starts free; the hand array marks only non-null cards as available.
			_tableSlotAvailable = new bool[_aiPlayer.Table.Length];
			for (int i = 0; i < _tableSlotAvailable.Length; i++)
			{
				_tableSlotAvailable[i] = true;
			}

			_handCardAvailable = new bool[_aiPlayer.Hand.Length];
			for (int i = 0; i < _handCardAvailable.Length; i++)
			{
				_handCardAvailable[i] = _aiPlayer.Hand[i] != null;
			}
		}

		public override void OnBattleDidStart()
		{
			base.OnBattleDidStart();
			// Seeds the energy baseline before the first decision so later increase notifications
			// compare against it.
			_lastKnownEnergyLevel = Mathf.FloorToInt(_aiPlayer.CurrentEnergy);
			PlayCardsDelayed();
		}

		public override void OnBattleDidEnd()
		{
			base.OnBattleDidEnd();
			StopAllCoroutines();
		}

		public override void NotifyEnergyIncreased()
		{
			int previousEnergy = _lastKnownEnergyLevel;
			// Flooring means 2.4 to 2.9 keeps the value at 2 and triggers nothing, while 2.9 to
			// 3.1 gives 3 and schedules a decision.
			_lastKnownEnergyLevel = Mathf.FloorToInt(_aiPlayer.CurrentEnergy);

			if(previousEnergy != _lastKnownEnergyLevel)
			{
				PlayCardsDelayed();
			}
		}

		public override void NotifyCardDrawn(int handIndex)
		{
			_handCardAvailable[handIndex] = true;

			// Each draw of the signature card rolls the chance again; Random.value is in [0, 1],
			// so a chance of 1 always forces it.
			if (_aiPlayer.Hand[handIndex].Name == _signatureCard)
			{
				_playSignatureCardOnly = UnityEngine.Random.value <= Properties.SignatureCardPlayChance;
			}
		}

		public override void NotifyCardPlayed(int tableIndex)
		{
			_tableSlotAvailable[tableIndex] = false;
		}

		public override void NotifyOwnCardDefeated(int tableIndex)
		{
			// A defeated card frees its slot, so a new decision is scheduled to refill it.
			_tableSlotAvailable[tableIndex] = true;
			PlayCardsDelayed();
		}

        public override void SetEnabled(bool enabled)
        {
            bool prevEnabled = _isEnabled;
            _isEnabled = enabled;

            // Only a change from disabled to enabled plays at once; redundant enable calls do
            // nothing.
            if (!prevEnabled && _isEnabled) PlayCards();
        }
		#endregion

		#region Play
		protected void PlayCardsDelayed()
		{
			// Ignores the request while a decision is pending, so bursts of notifications collapse
			// into one delayed decision.
			if (_playCardsCoroutine != null)
				return;

            float reactionTime = ReactionTime;

            StartCoroutine(_playCardsCoroutine = InvokeAfterBattleTime(() => { PlayCardsInternal(); }, reactionTime));
		}

		protected void PlayCards()
		{
			// Plays immediately only when no delayed decision is pending, to avoid running two
			// decision paths side by side.
			if (_playCardsCoroutine == null)
			{
				PlayCardsInternal();
			}
		}

		private void PlayCardsInternal()
		{
			// Cleared first so the PlayCardsDelayed call below can schedule the next step; after
			// each scheduled play the AI keeps looping until it cannot or does not want to play.
			_playCardsCoroutine = null;

			if (WantsToPlayCards() && CanPlayCards())
			{
				Tuple<int, int> decidedIndices = ChooseCardToPlay();
				SchedulePlayCard(decidedIndices.Value1, decidedIndices.Value2);

				PlayCardsDelayed();
			}
		}

		protected virtual bool WantsToPlayCards()
		{
			return _isEnabled;
		}

		protected virtual bool CanPlayCards()
		{
			bool hasFreeTableSlot = false;
			// The OR and increment run after each empty body, and the condition stops at the first
			// free slot.
			for (int i = 0; i < _tableSlotAvailable.Length && !hasFreeTableSlot; hasFreeTableSlot |= _tableSlotAvailable[i], i++)
			{
			}

			if (!hasFreeTableSlot)
				return false;

			bool hasCardInHand = false;
			// Uses IsHandCardPlayable, so reserved energy and the signature rule also decide
			// whether any card exists; this guarantees ChooseCardToPlay gets non-empty lists.
			for (int i = 0; i < _handCardAvailable.Length && !hasCardInHand; hasCardInHand |= IsHandCardPlayable(i), i++)
			{
			}

			if (!hasCardInHand)
				return false;

			return true;
		}

		private IEnumerator InvokeAfterBattleTime(Action action, float delaySecondsBattleTime)
		{
			if (action != null)
			{
				// Waits on the battle clock, not real time, checking once per frame; a null action
				// ends the coroutine without waiting.
				float endTime = battleController.CurrentTime + delaySecondsBattleTime;
                while (battleController.CurrentTime < endTime)
                {
                    yield return null;
                }
				action();
			}
		}

        protected virtual Tuple<int, int> ChooseCardToPlay()
		{
			List<int> availableHandIndices = new List<int>();
			for (int i = 0; i < _handCardAvailable.Length; i++)
			{
				if (IsHandCardPlayable(i))
				{
					availableHandIndices.Add(i);
				}
			}

			List<int> availableTableIndices = new List<int>();
			for (int i = 0; i < _tableSlotAvailable.Length; i++)
			{
				if (_tableSlotAvailable[i])
				{
					availableTableIndices.Add(i);
				}
			}

			return ChooseCardWithRules(availableHandIndices, availableTableIndices);
        }

		private void SchedulePlayCard(int handIndex, int tableIndex)
		{
			// Reserves hand slot, table slot and energy now, so later decisions made during the
			// swipe delay cannot pick them again.
			PlayerCard card = _aiPlayer.Hand[handIndex];
			int cost = card.EnergyCost;

			// mark as unavailable to prevent AI from making obvious logical mistakes (eg: playing more than 3 cards)
			_handCardAvailable[handIndex] = false;
			_tableSlotAvailable[tableIndex] = false;
			_scheduledEnergyUsage += cost;
            float swipeTime = SwipeTime;

            StartCoroutine(InvokeAfterBattleTime(() => 
			{
				// The energy reservation is released before the attempt, whatever the outcome.
				_scheduledEnergyUsage -= cost;
			
				bool cardPlayed = battleController.OpponentPlaysCard(handIndex, tableIndex);
				if (!cardPlayed)
				{
					// card couldn't be played, revert the unavailable state, eg. due to a not enough energy exception
					_tableSlotAvailable[tableIndex] = true;
					_handCardAvailable[handIndex] = true;
				}
			}, swipeTime));
		}

		protected Tuple<int, int> ChooseCardWithRules(List<int> availableHandIndices, List<int> availableTableIndices)
		{
            // Rules are tried in priority order and the first non-null answer wins; PlayRandomCard
            // never returns null, so a pair always comes back.
            Tuple <int, int> result = null;

            result = MakeBufferIfNeeded(availableHandIndices, availableTableIndices);
			if (result != null) return result;

			result = PlaySeveralCheapCards(availableHandIndices, availableTableIndices);
            if (result != null) return result;

			result = PlayLowestDeploymentTime(availableHandIndices, availableTableIndices);
            if (result != null) return result;

			result = PlayCardWithoutWastingTraits(availableHandIndices, availableTableIndices);
            if (result != null) return result;

			return PlayRandomCard(availableHandIndices, availableTableIndices);
		}

		/**
		* The AIc chooses a table slot blocked by the human player.
		* Sets up a buffer for upcoming human cards to defeat the AI's cards already occupying the table.
		*/
		private Tuple<int, int> MakeBufferIfNeeded(List<int> availableHandIndices, List<int> availableTableIndices)
		{
			// Collects free AI slots whose matching human slot already holds a card.
			List<int> tableIndicesBlockedByHumanPlayer = new List<int>();
			foreach (int availableTableIndex in availableTableIndices)
			{
				if (_humanPlayer.Table[availableTableIndex] != null)
				{
					tableIndicesBlockedByHumanPlayer.Add(availableTableIndex);
				}
			}
			if (tableIndicesBlockedByHumanPlayer.Count == 0) return null;

			// a list of hand indices of those cards with the minimum energy cost
			List<int> availableHandIndicesMinCost = findMinItems(availableHandIndices, _aiPlayer.Hand, (card) => { return card.EnergyCost; }, int.MaxValue);

			int handIndex = -1;
			int tableIndex = -1;
            // Shuffling makes the first suitable slot a random one; the fallback below also uses
            // the first shuffled entry, so it too is random.
            ExtensionMethods.ExtensionMethods.Shuffle(tableIndicesBlockedByHumanPlayer);
			for (int i = 0; i < tableIndicesBlockedByHumanPlayer.Count; i++)
			{
				tableIndex = tableIndicesBlockedByHumanPlayer[i];

				handIndex = ChooseHandCardForTableSlot(tableIndex, availableHandIndicesMinCost);
				if (handIndex >= 0)
				{
					break;
				}
			}

			if (handIndex < 0)
			{
				tableIndex = tableIndicesBlockedByHumanPlayer[0];
				// No cheap card fits any blocked slot by its directions, so a random cheapest card
				// goes into a blocked slot regardless.
				handIndex = randomListItem(availableHandIndicesMinCost);
			}

			return new Tuple<int, int>(handIndex, tableIndex);
		}

		private Tuple<int, int> PlaySeveralCheapCards(List<int> availableHandIndices, List<int> availableTableIndices)
		{
			// Needs at least two free slots; with one or none the next rules decide.
			if (availableTableIndices.Count <= 1)
				return null;

			List<int> availableHandIndicesMinCost = findMinItems(availableHandIndices, _aiPlayer.Hand, (card) => { return card.EnergyCost; }, int.MaxValue);

			int handIndex = -1;
			int tableIndex = -1;
			ExtensionMethods.ExtensionMethods.Shuffle(availableHandIndicesMinCost);
			for (int i = 0; i < availableHandIndicesMinCost.Count; i++)
			{
				handIndex = availableHandIndicesMinCost[i];

				tableIndex = ChooseTableSlotForHandCard(handIndex, availableTableIndices);
				if(tableIndex >= 0)
				{
					break; // found a valid table index, use it
				}
			}

			// No cheapest card fits any free slot by its directions, so the first shuffled cheap
			// card goes into a random free slot.
			if (tableIndex < 0)
			{
				handIndex = availableHandIndicesMinCost[0];
				tableIndex = randomListItem(availableTableIndices);
			}

			return new Tuple<int, int>(handIndex, tableIndex);
		}

		private Tuple<int, int> PlayLowestDeploymentTime(List<int> availableHandIndices, List<int> availableTableIndices)
		{
			// play the card at the lowest deployment duration (re-usable, after bomb explosion) if
			// a) there is only one available slot and
			// b) not all placeable cards have the same cost
			if (availableTableIndices.Count != 1)
				return null;

			int tableIndex = availableTableIndices[0];

			int lastCost = -1;
			bool allSameCost = true;
			// Stops at the first cost that differs; costs 2, 2, 3 give false, while 2, 2 give true
			// and the rule is skipped.
			for (int i = 0; i < availableHandIndices.Count && allSameCost; i++)
			{
				int cost = _aiPlayer.Hand[availableHandIndices[i]].EnergyCost;
				if (lastCost == -1)
				{
					lastCost = cost;
				}
				else if (lastCost != cost)
                {
					allSameCost = false;
				}
			}

			if(allSameCost)
				return null;

			// Picks the cards with the shortest deployment time; the shuffle makes the fallback
			// below random among them.
			List<int> availableHandIndicesMinDur = findMinItems(availableHandIndices, _aiPlayer.Hand, (card) => { return card.DeploymentDurationInSeconds; }, int.MaxValue);
			ExtensionMethods.ExtensionMethods.Shuffle(availableHandIndicesMinDur);

			int handIndex = ChooseHandCardForTableSlot(tableIndex, availableHandIndicesMinDur);
			if (handIndex < 0)
			{
				handIndex = availableHandIndicesMinDur[0];
			}

			return new Tuple<int, int>(handIndex, tableIndex);
		}

		private Tuple<int, int> PlayCardWithoutWastingTraits(List<int> availableHandIndices, List<int> availableTableIndices)
		{
			// play a card that has advantages over or is not disadvantaged by all player table card positions
			List<Tuple<int, List<int>>> playableHandIndicesFitTableIndices = new List<Tuple<int, List<int>>>();

            foreach (int handIndex in availableHandIndices)
			{
				PlayerCard card = _aiPlayer.Hand[handIndex];

				List<int> fitTableIndices = new List<int>();

				foreach (int tableIndex in availableTableIndices)
				{
					bool fitTraits = CanUseAllDirections(tableIndex, card.HealDirections) && CanUseAllDirections(tableIndex, card.AttackDirections);
					if (fitTraits)
					{
						fitTableIndices.Add(tableIndex);
					}
				}

				if (fitTableIndices.Count > 0)
				{
					playableHandIndicesFitTableIndices.Add(new Tuple<int, List<int>>(handIndex, fitTableIndices));
				}
			}

			if (playableHandIndicesFitTableIndices.Count == 0)
				return null;

			// Picks uniformly among cards that fit somewhere, then uniformly among that card's
			// fitting slots, so cards with more fitting slots are not favoured.
			Tuple<int, List<int>> pair = randomListItem(playableHandIndicesFitTableIndices);
			int chosenHandIndex = pair.Value1;
			int chosenTableIndex = randomListItem(pair.Value2);
			return new Tuple<int, int>(chosenHandIndex, chosenTableIndex);
		}

        private Tuple<int, int> PlayRandomCard(List<int> availableHandIndices, List<int> availableTableIndices)
		{
			// Both lists are non-empty here because CanPlayCards confirmed a free slot and a
			// playable card.
			int chosenHandIndex = randomListItem(availableHandIndices);
            int chosenTableIndex = randomListItem(availableTableIndices);
            return new Tuple<int, int>(chosenHandIndex, chosenTableIndex);
		}

		protected bool IsHandCardPlayable(int i)
		{
			// The signature rule applies only while the card is still in hand; once it is played,
			// all cards become eligible again.
			bool mustPlaySignatureCard = _playSignatureCardOnly && !string.IsNullOrEmpty(_signatureCard) && _aiPlayer.Hand.Contains(x => x != null && x.Name == _signatureCard);
			// Energy already reserved for scheduled plays is subtracted: with 5.5 energy and 3
			// reserved, a cost-2 card passes (2.5 ≥ 2) but a cost-3 card does not.
			return _handCardAvailable[i] 
				 && _aiPlayer.CurrentEnergy - _scheduledEnergyUsage >= _aiPlayer.Hand[i].EnergyCost 
				 && (!mustPlaySignatureCard || _aiPlayer.Hand[i].Name == _signatureCard);
		}
		#endregion

		#region Helper
		protected T randomListItem<T>(IList<T> list)
		{
			// Unity's int Random.Range excludes its maximum, so every index is reachable; the list
			// must be non-empty.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		protected List<int> findMinItems<TItem, TProp>(IList<int> indices, IList<TItem> items, Func<TItem, TProp> valueOf, TProp maxValue) where TProp : IComparable
		{
			// maxValue acts as the starting minimum; items equal to it are still kept through the
			// equality branch.
			TProp minPropValue = maxValue;
			List<int> minCostHandIndices = new List<int>();

			foreach (int index in indices)
			{
				TProp value = valueOf(items[index]);
				// Collects every index tied at the smallest value: costs 3, 1, 2, 1 at indices 0
				// to 3 give [1, 3]. An empty index list gives an empty result.
				int compared = value.CompareTo(minPropValue);
				if (compared < 0)
				{
					minCostHandIndices.Clear();
					minCostHandIndices.Add(index);
					minPropValue = value;
				}
				else if (compared == 0)
				{
					minCostHandIndices.Add(index);
				}
			}

			return minCostHandIndices;
		}

		protected bool CanUseAllDirections(int tableIndex, IList<CardProperties.Direction> directions)
		{
			foreach (var direction in directions)
			{
				// A direction is cast to an offset from the slot; for example slot 0 with an
				// offset of 1 gives -1, which is off the table, so the card would waste that
				// trait.
				int effectiveIndex = tableIndex - (int)direction;
				// Every direction must land inside [0, Constants.TableDeckSize); an empty
				// direction list always passes.
				if (effectiveIndex < 0 || effectiveIndex >= Constants.TableDeckSize)
				{
					return false;
				}
			}
			return true;
		}

		private int ChooseTableSlotForHandCard(int handIndex, IList<int> availableTableSlots)
		{
			PlayerCard card = _aiPlayer.Hand[handIndex];
			// Returns -1 when no free slot keeps all of the card's attack and heal directions on
			// the table, and otherwise a random fitting slot.
			List<int> suitableTableIndices = new List<int>(availableTableSlots.Count);
			for (int i = 0; i < availableTableSlots.Count; i++)
			{
				int tableIndex = availableTableSlots[i];
				if (CanUseAllDirections(tableIndex, card.AttackDirections) && CanUseAllDirections(tableIndex, card.HealDirections))
				{
					suitableTableIndices.Add(tableIndex);
				}
			}

			if(suitableTableIndices.Count == 0)
			{
				return -1;
			}

			return randomListItem(suitableTableIndices);
		}

		private int ChooseHandCardForTableSlot(int tableIndex, IList<int> handCards)
		{
			// Mirror of ChooseTableSlotForHandCard: returns -1 when no card fits the slot, and
			// otherwise a random fitting card.
			List<int> suitableHandCards = new List<int>(handCards.Count);
			for (int i = 0; i < handCards.Count; i++)
			{
				int handIndex = handCards[i];
				PlayerCard card = _aiPlayer.Hand[handIndex];
				if (CanUseAllDirections(tableIndex, card.AttackDirections) && CanUseAllDirections(tableIndex, card.HealDirections))
				{
					suitableHandCards.Add(handIndex);
				}
			}

			if (suitableHandCards.Count == 0)
			{
				return -1;
			}

			return randomListItem(suitableHandCards);
		}

		private string StackToString(IEnumerable<PlayerCard> cardList)
		{
			string result = "[";

			bool first = true;
			// Null entries, such as empty hand slots, are skipped, and each card is written with
			// its own string conversion, giving output like "[A, B]".
			foreach (PlayerCard card in cardList)
			{
				if (card == null)
					continue;

				if (first)
					first = false;
				else
					result += ", ";

				result += card;
			}
			result += "]";

			return result;
		}
		#endregion
	}
}
