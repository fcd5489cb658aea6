using UnityEngine;
using System.Collections.Generic;
using System;
using MELROREN.Properties;
using MELROREN.ExtensionMethods;

namespace MELROREN.Model
{
    public class BattlePlayer
    {
        public bool IsPlayer { get; private set; }

        public string Name { get; private set; }

        private float _currentHealth;
        /// <summary>
        /// Kept within 0..MaxHealth, so IsDead is true exactly at 0. MaxHealth has to be set before
        /// this, or every value clamps to 0.
        /// </summary>
        public float CurrentHealth
        {
            get { return _currentHealth; }
            set
            {
                if (value < 0)
                    value = 0;
                else if (value > MaxHealth)
                    value = MaxHealth;
                _currentHealth = value;
            }
        }

        private float _currentEnergy;
        /// <summary>
        /// Only the upper bound is clamped. PlayCard relies on negative energy being allowed for
        /// pre-played cards.
        /// </summary>
        public float CurrentEnergy
        {
            get { return _currentEnergy; }
            set
            {
                if (value > MaxEnergy)
                    value = MaxEnergy;
                _currentEnergy = value;
            }
        }

        public List<PlayerCard> Stack { get; private set; }
        public PlayerCard[] Hand { get; private set; }
        public BattleCard[] Table { get; private set; }

        public float MaxHealth { get; private set; }
        public float MaxEnergy { get { return Constants.BattleMaxEnergy; } }
        public float EnergyGainPerSecond { get; set; }
        public float PrePlayTimeInSeconds { get; set; }
        public bool IsDead { get { return CurrentHealth <= 0; } }
        public bool CanDrawCards { get; set; }


        /// <summary>
        /// Created a BattlePlayer which is the actual player of the game, only ever use when facing adversaries
        /// </summary>
        /// <param name="player">Needed information about the players card and health</param>
        /// <returns></returns>
        public static BattlePlayer CreatePlayerBattlePlayer(Player player)
        {
            BattlePlayer battlePlayer = new BattlePlayer(player.ActiveBattleDeck.Shuffled(), player.MaxHealth, true);
            return battlePlayer;
        }

        /// <summary>
        /// The deck is used in the given order; unlike the overload above, no shuffle happens here.
        /// </summary>
        public static BattlePlayer CreatePlayerBattlePlayer(Player player, BattleDeck battleDeck)
        {
            return new BattlePlayer(battleDeck, player.MaxHealth, true);
        }

        /// <summary>
        /// Do not use this unless you are testing or prototyping. For real battles, use RootController.CheckpointController.OpponentBattlePlayer to get a battle player opponent based on the current checkpoint.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Only use this for testing, debugging and prototyping")]
        public static BattlePlayer CreateRandomOpponent()
        {
            List<string> allNames = CardProperties.AllCardNames;
            List<PlayerCard> battleDeck = new List<PlayerCard>();
            // Random.Range with ints excludes the upper bound: names come from 0..Count-1 and
            // levels from 1..9. The float range for health is inclusive.
            for(int i = 0; i < Constants.BattleDeckSize; i ++)
            {
                PlayerCard card = new PlayerCard(allNames[UnityEngine.Random.Range(0, allNames.Count)]);
                card.SetLevel(UnityEngine.Random.Range(1, 10));
                battleDeck.Add(card);
            }
            return new BattlePlayer(battleDeck, UnityEngine.Random.Range(1000f, 5000f), false);
        }

        public static BattlePlayer CreateOpponentForCheckpoint(CheckpointData data)
        {
            //Number of times beaten * Per-beat increase
            int amountOfCardLevelUps = data.Properties.OpponentCardsLevelupAmount * data.TimesWon;
            // Each win adds the per-beat increase. Example: 2 card level-ups per win and 3 wins
            // give 6; base XP level 4 plus 3 × 1 gives level 7.
            int amountOfXpLevelUps = data.TimesWon * data.Properties.OpponentLevelupAmount;

            int finalXpLevel = data.Properties.OpponentXPLevel + amountOfXpLevelUps;

            float opponentHealth = new PlayerProperties().GetPlayerHealthAtLevel(finalXpLevel);
            List<PlayerCard> cards = PlayerCard.GetCardListFrom(data.Properties.OpponentCards, data.Properties.OpponentCardsLevels);
            PlayerCard.LevelupCards(cards, amountOfCardLevelUps);
            // Shuffling happens before the signature move, so the signature card stays at index 0
            // and is drawn first.
            cards.Shuffle();

            // Move signature card to the front so it's the first signature a player faces
            CampaignProperties cp = new CampaignProperties();
            string signatureCardOfTheTerritory = cp.GetSignatureCardInTerritory(data.TerritoryIndex);
            int signatureIndex = cards.FindIndex((x) => { return x.Name == signatureCardOfTheTerritory; });
            // With no signature card in the deck, only an error is logged and the shuffled order
            // is kept.
            if(signatureIndex < 0)
            {
                Debug.LogErrorFormat("Checkpoint {0} in territory {1} doesn't have a signature card.", data.CheckpointIndex, data.TerritoryIndex);
            }
            else
            {
                PlayerCard signature = cards[signatureIndex];
                cards.RemoveAt(signatureIndex);
                cards.Insert(0, signature);
            }

            return new BattlePlayer(cards, opponentHealth, false);
        }

        public static BattlePlayer CreateTutorialPlayer(BattleTutorialProperties properties)
        {
            TutorialPlayerProperties p = properties.PlayerProperties;
            List<PlayerCard> cards = PlayerCard.GetCardListFrom(p.Cards, p.CardsLevels);
            return new BattlePlayer(cards, p.Health, true);
        }

        public static BattlePlayer CreateTutorialOpponent(BattleTutorialProperties properties)
        {
            TutorialPlayerProperties p = properties.OpponentProperties;
            List<PlayerCard> cards = PlayerCard.GetCardListFrom(p.Cards, p.CardsLevels);
            return new BattlePlayer(cards, p.Health, false);
        }

        public static BattlePlayer CreateFromDeck(List<PlayerCard> battleDeck, float health, bool isPlayer)
        {
            return new BattlePlayer(battleDeck, health, isPlayer);
        }
        
        private BattlePlayer(List<PlayerCard> battleDeck, float health, bool isPlayer)
        {
            // Copies the list so that drawing does not change the caller's list; the card objects
            // themselves are shared.
            Stack = new List<PlayerCard>(battleDeck);
            // The AI hand can differ in size from the player's, which every hand loop bounds by
            // Hand.Length.
            int handSize = isPlayer ? Constants.PlayerHandSize : Constants.AiHandSize;
            Hand = new PlayerCard[handSize];
            Table = new BattleCard[Constants.TableDeckSize];

            // This must come before CurrentHealth, whose setter clamps against MaxHealth (0 until
            // set here).
            MaxHealth = health;
            CurrentHealth = health;
            // Non-positive health is only logged. The player is still created and is dead from the
            // start.
            if (health <= 0)
                Debug.LogErrorFormat("Invalid starting health {0} for BattlePlayer", health);
            CurrentEnergy = 0;

            IsPlayer = isPlayer;
            CanDrawCards = true;
        }

        /// <summary>
        /// Draws cards into the hands as normal.
        /// That means, all empty card slots in the hand will be filled until there are no cards left.
        /// This keeps cards that are not empty in the same slot of the hand.
        /// Call this when you don't care in which slot new cards appear.
        /// </summary>
        /// <param name="drawnCallback">Will be called once for each card that is drawn, in the order in which they are placed into the hand, with the respective index of the hand this card is in effective after the move. Use unity animations to animate the drawing process in this callback. This is optional, just don't pass it if you want this to happen instantly.</param>
        public void DrawCardsUnsorted(Action<int, PlayerCard> drawnCallback)
        {
            // Slots keep their positions, and the draw stops once the stack is empty. Example: [A,
            // null, B, null] with stack [C] gives [A, C, B, null] and drawn(1, C). CanDrawCards is
            // not checked here.
            for (int i = 0; i < Hand.Length; i ++)
            {
                if (Stack.Count == 0)
                    break;
                if (Hand[i] != null)
                    continue;

                Hand[i] = Stack[0];
                Stack.RemoveAt(0);

                if (drawnCallback != null)
                    drawnCallback(i, Hand[i]);
            }
        }

        /// <summary>
        /// Draws cards into the hands as normal and bubbles cards up as needed.
        /// Bubbling is done by EnergyCost, meaning the new order of cards in the hand will always be by ascending energy cost.
        /// Do this when you need to present the hand from an attention perspective (e.g. for the player of for an AI to process it).
        /// </summary>
        /// <param name="drawnCallback">Will be called once for each card that is drawn, in the order in which they are placed into the hand, with the respective index of the hand this card is in effective after the move. Use unity animations to animate the drawing process in this callback. This is optional, just don't pass it if you want this to happen instantly.</param>
        /// <param name="movedCallback">Will be called once for each card that is moved up in the hand - note that when drawing fills holes in the hand, cards may actually move down in the hand which results in this to be called for different or even for all cards. You may call the element changes by index of fromIndex. If you want to use Unity animations, do that and let the moveCallback set the final index. toIndex will always be the actual index the call will have in effective. It's done this way rather to give the programmer the chance to move elements up - we're assuming with position: absolute/objects that aren't part of the layout here - than to move elements around in the layout, because it gives more opportunities for different kinds of UI animations. This is optional, just don't pass it if you want this to happen instantly.</param>
        public void DrawCards(Action<int, PlayerCard> drawnCallback = null, Action<int, int, PlayerCard> movedCallback = null)
        {
            // We don't know which hand indexes we will use, so we need to create a new clean hand list here and put it into it. Then, we'll order it, compute differences and update the hand, and fire callbacks.
            List<PlayerCard> hand = new List<PlayerCard>();
            // Existing cards are collected without their gaps and each empty slot takes the next
            // stack card. If the stack runs out, the list is shorter than Hand and SetHand nulls
            // the tail. CanDrawCards is not checked here.
            for (int i = 0; i < Hand.Length; i++)
            {
                if (Hand[i] != null)
                {
                    hand.Add(Hand[i]);
                }
                else if (Stack.Count != 0)
                {
                    hand.Add(Stack[0]);
                    Stack.RemoveAt(0);
                }
            }
            SetHand(hand, drawnCallback, movedCallback);
        }

        /// <summary>
        /// Draw a card into the target index, if drawing is allowed, the target slot is empty and the stack is not empty.
        /// This will use the unsorted drawing process, i.e. it will only fill the target slot and will not sort the cards afterwards.
        /// To avoid confusion, we're encouraging the drawing process to always use the Unsorted method (e.g. DrawCardIfPossibleUnsorted) for the opponent and non-sorted method (e.g. DrawCardIfPossible) for the player, as the layouting may be hard to comprehend otherwise.
        /// </summary>
        /// <param name="toIndex"></param>
        public void DrawCardIfPossibleUnsorted(int toIndex, Action<int, PlayerCard> drawnCallback = null)
        {
            if (!CanDrawCards)
                return;

            // An occupied slot or an empty stack is a silent no-op: no callback and nothing
            // consumed.
            if (Hand[toIndex] == null && Stack.Count != 0)
            {
                Hand[toIndex] = Stack[0];
                Stack.RemoveAt(0);

                if (drawnCallback != null)
                    drawnCallback(toIndex, Hand[toIndex]);
            }
        }

        /// <summary>
        /// Draw a card into the target index, if drawing is allowed, the target slot is empty and the stack is not empty.
        /// This will use the normal drawing process, i.e. it will fill the target slot and make sure the cards are sorted in an ascending energy order afterwards.
        /// To avoid confusion, we're encouraging the drawing process to always use the Unsorted method (e.g. DrawCardIfPossibleUnsorted) for the opponent and non-sorted method (e.g. DrawCardIfPossible) for the player, as the layouting may be hard to comprehend otherwise.
        /// </summary>
        /// <param name="toIndex"></param>
        /// <param name="drawnCallback">Will be called once for each card that is drawn, in the order in which they are placed into the hand, with the respective index of the hand this card is in effective after the move. Use unity animations to animate the drawing process in this callback. This is optional, just don't pass it if you want this to happen instantly.</param>
        /// <param name="movedCallback">Will be called once for each card that is moved up in the hand - note that when drawing fills holes in the hand, cards may actually move down in the hand which results in this to be called for different or even for all cards. You may call the element changes by index of fromIndex. If you want to use Unity animations, do that and let the moveCallback set the final index. toIndex will always be the actual index the call will have in effective. It's done this way rather to give the programmer the chance to move elements up - we're assuming with position: absolute/objects that aren't part of the layout here - than to move elements around in the layout, because it gives more opportunities for different kinds of UI animations. This is optional, just don't pass it if you want this to happen instantly.</param>
        public void DrawCardIfPossible(int toIndex, Action<int, PlayerCard> drawnCallback = null, Action<int, int, PlayerCard> movedCallback = null)
        {
            if (!CanDrawCards)
                return;

            // This copy keeps empty slots as null, so its length equals Hand.Length. After
            // sorting, the drawn card may not stay at toIndex.
            List<PlayerCard> hand = new List<PlayerCard>(Hand);
            if (hand[toIndex] != null || Stack.Count == 0)
                return;

            hand[toIndex] = Stack[0];
            Stack.RemoveAt(0);
            SetHand(hand, drawnCallback, movedCallback);
        }
        
        /// <summary>
        /// Draw a card into the target index, if the target slot is empty and the stack is not empty.
        /// This will use the normal drawing process, i.e. it will fill the target slot and make sure the cards are sorted in an ascending energy order afterwards.
        /// To avoid confusion, we're encouraging the drawing process to always use the Unsorted method (e.g. DrawCardIfPossibleUnsorted) for the opponent and non-sorted method (e.g. DrawCardIfPossible) for the player, as the layouting may be hard to comprehend otherwise.
        /// </summary>
        /// <param name="toIndex"></param>
        public void DrawCard(int toIndex, Action<int, PlayerCard> drawnCallback = null, Action<int, int, PlayerCard> movedCallback = null)
        {
            // Same as DrawCardIfPossible but without the CanDrawCards check.
            List<PlayerCard> hand = new List<PlayerCard>(Hand);
            if (hand[toIndex] != null || Stack.Count == 0)
                return;

            hand[toIndex] = Stack[0];
            Stack.RemoveAt(0);
            SetHand(hand, drawnCallback, movedCallback);
        }
        
        /// <summary>
        /// Draw a card into the target index, if the target slot is empty and the stack is not empty.
        /// This will use the unsorted drawing process, i.e. it will only fill the target slot and will not sort the cards afterwards.
        /// To avoid confusion, we're encouraging the drawing process to always use the unsorted method (e.g. DrawCardIfPossibleUnsorted) for the opponent and non-sorted method (e.g. DrawCardIfPossible) for the player, as the layouting may be hard to comprehend otherwise.
        /// </summary>
        /// <param name="toIndex"></param>
        /// <param name="drawnCallback"></param>
        public void DrawCardUnsorted(int toIndex, Action<int, PlayerCard> drawnCallback = null)
        {
            // Unlike DrawCardIfPossibleUnsorted, this ignores CanDrawCards. An occupied slot or
            // empty stack leaves everything unchanged with no callback.
            if (Hand[toIndex] == null && Stack.Count != 0)
            {
                Hand[toIndex] = Stack[0];
                Stack.RemoveAt(0);
                if (drawnCallback != null)
                    drawnCallback(toIndex, Hand[toIndex]);
            }
        }

        /// <summary>
        /// Puts a card which is currently in the hand to a position on the table if it is possible for the card to be played (i.e. the pre-play count has to be high enough for the card's base cost.
        /// Returns true when the card was put on the table, false when it was not possible - then, you should expect that nothing changed.
        /// </summary>
        /// <param name="handIndex">The index in the hand for the card to play.</param>
        /// <param name="tableIndex">The index on the table the new card should be put to.</param>
        /// <param name="atTime">The time the card should contribute to the battle from.</param>
        /// <returns></returns>
        public bool PlayCard(int handIndex, int tableIndex, float atTime)
        {
            if (Hand[handIndex] == null)
            {
                Debug.LogError("Error moving card from hand to table: Invalid move!");
                return false;
            }

            PlayerCard originalCard = Hand[handIndex];

            // The check runs before any state changes, so a false return leaves hand, energy and
            // table untouched.
            if (!CanPlayCard(originalCard, true))
                return false;

            // This has to be computed before the subtraction below. A positive value means the
            // card is pre-played on energy not yet gained.
            float missingEnergy = originalCard.EnergyCost - CurrentEnergy;
            // CurrentEnergy has no lower clamp, so a pre-play leaves it negative. Example: cost 5
            // at energy 3 leaves -2, paid back by later gain.
            CurrentEnergy -= originalCard.EnergyCost;
            BattleCard playedCard = PutCardOnTable(originalCard, tableIndex);

            // We speed up the deployment of pre-played cards so they deploy immediatly after the other cards have already deployed
            if (missingEnergy > 0)
            {
                // A positive deficit can only pass CanPlayCard when EnergyGainPerSecond *
                // PrePlayTimeInSeconds covers it, so the divisor is nonzero here. Example: deficit
                // 2 at 2 energy per second adds 1 second.
                float typicalDeploymentTime = missingEnergy / EnergyGainPerSecond;
                playedCard.AdditionalDeploymentTime += typicalDeploymentTime;
            }

            Hand[handIndex] = null;
            // The played card goes to the bottom of Stack, so the deck cycles and Stack never runs
            // dry from playing alone.
            Stack.Add(originalCard);

            return true;
        }

        public BattleCard PutCardOnTable(PlayerCard originalCard, int tableIndex)
        {
            // Overwrites whatever is in the slot; the new BattleCard records the owner side and
            // slot index.
            Table[tableIndex] = new BattleCard(originalCard, IsPlayer, tableIndex);
            return Table[tableIndex];
        }

        public bool KillCard(int tableIndex)
        {
            if (Table[tableIndex] == null)
            {
                Debug.LogError("Error killing table card: Invalid move!");
                return false;
            }

            // Only clears the slot. The card's PlayerCard was already returned to Stack when it
            // was played.
            Table[tableIndex] = null;

            return true;
        }

        public bool CanPlayCard(PlayerCard card, bool prePlay = false)
        {
            // With prePlay, the energy expected over PrePlayTimeInSeconds also counts. Example:
            // energy 3, gain 2/s, 1 s pre-play allows a cost of up to 5.
            float currentEnergyPlusPrePlayEnergy = prePlay ? CurrentEnergy + EnergyGainPerSecond * PrePlayTimeInSeconds : CurrentEnergy;
            // EnergyCost is higher than the available potential energy
            if (card.EnergyCost > currentEnergyPlusPrePlayEnergy) return false;

            return true;
        }

        /// <summary>
        /// Sets the hand to the new hand. This will check for different or new cards and call the applicable callbacks.
        /// </summary>
        /// <param name="hand">The new hand as a simple list, including null for empty spaces (i.e. it has to have the same length as the hand itself).</param>
        /// <param name="drawnCallback"></param>
        /// <param name="movedCallback"></param>
        private void SetHand(List<PlayerCard> hand, Action<int, PlayerCard> drawnCallback = null, Action<int, int, PlayerCard> movedCallback = null)
        {
            if (!IsPlayer)
                Debug.LogWarning("Sorting invisible hand cards, consider using one of the Unsorted methods to draw cards instead");
            // This sort method has nothing to do with sorting hands by energy cost, it's actually a clean inversion/invalidation/override of the hand currently
            List<PlayerCard> originalNewHand = new List<PlayerCard>(hand);
            // Orders by ascending EnergyCost with empty slots last. List.Sort is not stable, so
            // equal costs are tie-broken by their position in originalNewHand to keep the pre-sort
            // order. Example: Hand [A(3), null, B(1)] with C(2) drawn gives [A, C, B], sorted to
            // [B, C, A].
            hand.Sort((lhs, rhs) =>
            {
                if (lhs == null)
                    return 1;
                if (rhs == null)
                    return -1;
                if (lhs.EnergyCost == rhs.EnergyCost)
                    return originalNewHand.IndexOf(lhs) - originalNewHand.IndexOf(rhs);
                return lhs.EnergyCost.CompareTo(rhs.EnergyCost);
            });

            // This snapshot must be taken before Hand is overwritten below; the callbacks diff the
            // new order against it.
            List<PlayerCard> originalHand = new List<PlayerCard>(Hand);
            // Copies only as many entries as both lists hold.
            for (int i = 0; i < Hand.Length && i < hand.Count; i++)
            {
                Hand[i] = hand[i];
            }
            // Clears the tail when the new hand is shorter than Hand, as happens when DrawCards
            // runs out of stack and leaves holes.
            for (int i = hand.Count; i < Hand.Length; i++)
            {
                Hand[i] = null;
            }

            // Now to the fun part: Before drawing the cards, check which indices cards have moved to and fire callbacks
            for (int i = 0; i < hand.Count; i++)
            {
                // Moves fire before draws, so existing cards can be repositioned before new ones
                // appear. In the example this gives moved(2, 0, B), moved(0, 2, A), then drawn(1,
                // C).
                int cardHadIndex = originalHand.IndexOf(hand[i]);
                if (cardHadIndex >= 0 && cardHadIndex != i && movedCallback != null)
                {
                    movedCallback(cardHadIndex, i, hand[i]);
                }
            }
            for (int i = 0; i < hand.Count; i++)
            {
                // Any card that was not in the old hand counts as newly drawn. Its index is its
                // final slot after sorting.
                int cardHadIndex = originalHand.IndexOf(hand[i]);
                if (cardHadIndex < 0 && drawnCallback != null)
                {
                    drawnCallback(i, hand[i]);
                }
            }
        }
    }
}
