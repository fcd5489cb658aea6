using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MELROREN.Battle;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;
using MELROREN.Tutorial;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Controller
{
	//
	// This class holds the id of the active player
	//   and controls who can currently input
	//
	// This class will also handle the enery, card timers
	//  and is also meant as the link between the presentation (BattleView) and
	//  the logic (everything else in MELROREN.Controller)
	//
	public abstract class BattleControllerBase : MonoBehaviour
	{
		#region Events

		public event Action OnBattleWillStartEvent;
		public event Action OnBattleDidStartEvent;
		public event Action OnBattleDidEndEvent;
		public event Action<int> OnPlayerDrewCardEvent;
		public event Action<int> OnPlayerCardPlayedEvent;
		public event Action<int> OnOpponentDrewCardEvent;
		public event Action<int> OnOpponentCardPlayedEvent;
		public event Action<List<PendingAttack>> OnAttacksProcessedEvent;
		public event Action<List<CardDiedEvent>> OnCardsDiedEvent;
		public event Action<bool> OnBattlePausedEvent;

		#endregion

		#region Variables

		[SerializeField]
		protected BattlePresenter battlePresenter;

		[SerializeField]
		protected MELROREN.EndOfBattle.EndOfBattlePresenter endOfBattlePresenter;

		[SerializeField]
		private AiControllerBase aiController;

		// pause state
		private bool _paused;
		private List<PendingAttack> _pendingAttacks;
		private bool _battleStarted;
		private bool _battleEnded;

		private float _battleTimeScale = 1;

		protected Battle.BattleResult _result;

		#endregion

		#region Properties

		public BattlePlayer Player { get; protected set; }

		public BattlePlayer Opponent { get; protected set; }

		public float CurrentTime { get; private set; }

		public float DeltaTime { get; private set; }

		public float StartTime { get; private set; }

		/// <summary>
		/// How long does a battle have to last before the losing player is considered the winner.
		/// </summary>
		public float BattleDurationInSeconds { get; protected set; }

		public float SecondsElapsedInBattle
		{
			get
			{
				var result = CurrentTime - StartTime;
				// Before StartBattle, StartTime and CurrentTime are NaN, and the property then
				// reports 0 instead of NaN.
				if (float.IsNaN( result ) || result <= 0)
					return 0;
				return result;
			}
		}

		public float BattleSecondsLeft
		{
			get {
				// After Reset the duration is infinite, so this stays infinite until a subclass
				// sets a limit. A 180 s battle at 200 s elapsed reports 0.
				var result = (BattleDurationInSeconds - SecondsElapsedInBattle);
				if (result < 0)
					result = 0;
				return result;
			}
		}

		public bool IsStarted
		{
			get { return _battleStarted; }
		}

		public bool IsPaused
		{
			get { return _paused; }
		}

		public bool IsEnded
		{
			get { return _battleEnded; }
		}

		public float EnergyStart { get; set; }

		/// <summary>
		/// Player cards come first, then the opponent's. Empty slots are skipped.
		/// </summary>
		private IEnumerable<BattleCard> TableCards
		{
			get
			{
				foreach (var card in Player.Table)
				{
					if (card != null)
					{
						yield return card;
					}
				}

				foreach (var card in Opponent.Table)
				{
					if (card != null)
					{
						yield return card;
					}
				}
			}
		}

		public AiControllerBase AiController { get { return aiController; } }

		public BattlePresenter BattlePresenter { get { return battlePresenter; } }

		public MELROREN.EndOfBattle.EndOfBattlePresenter EndOfBattlePresenter { get { return endOfBattlePresenter; } }

		// This will be false for rematches:  the player should never see info while fighting again
		public bool MayShowCardInfoAlert { get; protected set; }

		#endregion

		#region Methods

		protected abstract void FillBattleResult();

		protected abstract void ApplyBattleResults();

		void Awake()
		{
			// The presenter must know its controller before any presenter call made during setup.
			battlePresenter.SetBattleController( this );
		}

		/// <summary>
		/// Resets all valus and status bools. Also reinitializes _result
		/// </summary>
		public virtual void Reset()
		{
			Player = null;
			Opponent = null;

			CurrentTime	= float.NaN;
			DeltaTime = float.NaN;
			StartTime = float.NaN;
			BattleDurationInSeconds = float.PositiveInfinity;

			_paused = false;

			// A fresh result defaults to Tie until PlayerDied or BattleTimedOut sets a winner.
			_result = new Battle.BattleResult();
			_result.Result = Battle.BattleResult.ResultType.Tie;

			MayShowCardInfoAlert = true;

			_pendingAttacks = new List<PendingAttack>();

			var battleProperties = new BattleProperties();
			EnergyStart			= battleProperties.EnergyStartingValue;
		}

		public virtual void StartBattleAfterCountdown()
		{
			battlePresenter.StartTimer();
		}

		/// <summary>
		/// Sets the player in game, draws cards, counts down start time,
		///  sets the startflag to true and fires the start event
		/// </summary>
		public virtual void StartBattle()
		{
			FireOnBattleWillStartEvent();

			// Cards are drawn while StartTime is still NaN, so Update stays idle during the draw.
			// CurrentTime and StartTime then start out equal, giving 0 elapsed.
			DrawInitialCards();
			StartTime = CurrentTime = Time.time;
			_battleStarted = true;
			FireOnBattleDidStartEvent();
		}

		protected void SetupBattleWithPlayers(BattlePlayer player, BattlePlayer opponent)
		{
			var battleProperties = new BattleProperties();

			Player = player;
			// EnergyStart comes from Reset and may be overwritten through its setter before this
			// point.
			Player.CurrentEnergy = EnergyStart;
			Player.EnergyGainPerSecond = battleProperties.EnergyGainPerSecond;
			// Only the player receives the pre-play time.
			Player.PrePlayTimeInSeconds = battleProperties.PrePlayTimeInSeconds;

			Opponent = opponent;
			Opponent.CurrentEnergy = EnergyStart;
			Opponent.EnergyGainPerSecond = battleProperties.EnergyGainPerSecond;

			battlePresenter.InitializePlayer();
			battlePresenter.InitializeOpponent();
			battlePresenter.UpdateBattleTime();
			battlePresenter.SetRandomBackgroundIndex();
		}

		public virtual void DrawInitialCards()
		{
			Player.DrawCards( ShowPlayerDrawsCard, null );
			Opponent.DrawCardsUnsorted( NotifyOpponentDrewCard );
		}

		/// <summary>
		/// Updated per frame when battle has not ended.
		///  Updates time, if not paused updates timers & energy
		///  and then checks if there are any attacks to process, that might result
		///  in a player or a card dying
		/// </summary>
		protected void Update()
		{
			// Battle hasn't started yet, or battle has ended
			if ( float.IsNaN( StartTime ) || _battleEnded)
				return;

			UpdateTime();

			// While paused, CurrentTime is frozen, so no pending attack can finish. UpdateUI still
			// runs.
			if( !IsPaused )
			{
				// Update timer on effects & cards
				UpdateCardTimers();

				ProcessActions();

				// Attacks resolve before new ones start, so a cooled-down card attacks again only
				// once its previous hit has landed. New attacks and energy gain stop as soon as
				// either player is dead.
				ProcessAttacks();

				if( !Player.IsDead && !Opponent.IsDead )
				{
					// Start attacks
					StartNewAttacks();

					// Increase energy
					IncreaseEnergy();

				}
			}

			// Runs even when paused, so the presenter keeps drawing.
			UpdateUI();
		}

		public void SetBattleLogicTimeScale(float timescale)
		{
			_battleTimeScale = timescale;
		}

		public void Pause()
		{
			SetPaused( true );
		}

		public void Play()
		{
			SetPaused( false );
		}

		/// <summary>
		/// Player wants to play a card. Will take card out of hand and but it on the battlefield
		/// </summary>
		/// <returns>true if sucessfully played</returns>
		public bool PlayerPlaysCard(int handIndex, int tableIndex)
		{
			var handCard = Player.Hand[handIndex];

			// Hand and table indexes are not range-checked here. An index outside the hand throws.
			var enoughEnergy = Player.CanPlayCard( handCard, true );
			if ( !enoughEnergy )
			{
				battlePresenter.InsufficientEnergy(handIndex);
				return false;
			}

			var canPlay = Player.PlayCard(handIndex, tableIndex, CurrentTime);

			if ( !canPlay )
				return false;

			var tableCard = Player.Table[tableIndex];
			var initialAttack = tableCard.CanAttackFromPosition( true, tableIndex );

			// play the card and move it from hand to the table
			battlePresenter.PlayPlayerCard(handIndex, tableIndex, Player.Table[tableIndex], initialAttack);
			FireOnPlayerCardPlayedEvent(tableIndex);
			// The refill is requested after the presenter has moved the played card, so the new
			// card fills the hand slot just freed.
			Player.DrawCardIfPossible( handIndex, ShowPlayerDrawsCard, ShowPlayerMovesHandCard );

			return true;
		}

		public bool OpponentPlaysCard(int handIndex, int tableIndex)
		{
			// A slot holding a card that is dead but not yet removed counts as free for the
			// opponent.
			var defendingCard = Opponent.Table[tableIndex];
			// if any card present isn't really dead, you can't play a card here
			if (defendingCard != null && !defendingCard.IsDead)
				return false;

			if (Opponent.CurrentEnergy < Opponent.Hand[handIndex].EnergyCost)
				return false;

			var canPlay = Opponent.PlayCard(handIndex, tableIndex, CurrentTime);
			if (! canPlay )
				return false;

			var tableCard = Opponent.Table[tableIndex];
			var initialAttack = tableCard.CanAttackFromPosition(false, tableIndex);

			battlePresenter.PlayOpponentCard(handIndex, tableIndex, Opponent.Table[tableIndex], initialAttack);
			FireOnOpponentCardPlayedEvent(tableIndex);
			Opponent.DrawCardIfPossibleUnsorted( handIndex, NotifyOpponentDrewCard );

			return true;
		}

		/// <summary>
		/// The countdown showing time until battle can effectively started passed.
		///  Starts the battle and allows input
		/// </summary>
		public void OnTimerPassed()
		{
			// The countdown can finish after the battle has already ended. Starting it then would
			// restart the timer and re-enable input.
			if (IsEnded)
				return;

			StartBattle();
			battlePresenter.SetInteractionEnabled(true);
		}

		#endregion

		#region Methods

		//
		// Protected methods
		//
		protected virtual void UpdateTime()
		{
			// A paused frame leaves CurrentTime unchanged. Unpaused, a frame of 0.016 s at a time
			// scale of 2 advances it by 0.032.
			if (_paused )
				DeltaTime = 0;
			else {
				DeltaTime = Time.deltaTime * _battleTimeScale;
				CurrentTime += DeltaTime;
			}
		}

		protected void UpdateUI()
		{
			battlePresenter.UpdateUI();
		}

		protected void StartNewAttacks()
		{
			for (var i = 0; i < Player.Table.Length; i++)
				StartAttackIfPossible(i, Player);
			for (var i = 0; i < Opponent.Table.Length; i++)
				StartAttackIfPossible(i, Opponent);
		}

		protected BattlePlayer OpponentOf(BattlePlayer thisSide)
		{
			return thisSide == Player ? Opponent : Player;
		}

		protected void ProcessAttacks()
		{
			var finishedAttacks = FinishPendingAttacks();
			if (finishedAttacks.Count == 0)
				return;

			var processedAttacks = DealDamage( finishedAttacks );
			if (processedAttacks.Count == 0)
				return;
			// Each event fires only when its list is non-empty.
			FireOnAttacksProcessedEvent( processedAttacks );

			var processedDeaths = ProcessDeadCards( processedAttacks );
			if (processedDeaths.Count == 0)
				return;
			FireOnCardsDiedEvent( processedDeaths );
		}

		protected List<PendingAttack> FinishPendingAttacks()
		{
			// Finished attacks are copied into a separate list because DealDamage removes them
			// from _pendingAttacks and appends strike-backs, rampages and recurring ticks to it.
			// Changing the list being enumerated here would throw.
			var finishedAttacks = new List<PendingAttack>();

			// Get all attacks that are finished, based on current time
			foreach (var attack in _pendingAttacks)
			{
				if (attack.IsFinished( CurrentTime ))
					finishedAttacks.Add( attack );
			}

			return finishedAttacks;
		}

		/// <summary>
		/// Deal damage to the opponent from a finished attack.
		/// If the opponent is dead, that player has lost.
		///
		/// You can call this method with the results of a call to FinishPendingAttacks()
		/// </summary>
		protected List<PendingAttack> DealDamage(List<PendingAttack> finishedAttacks)
		{
			var processedAttacks = new List<PendingAttack>();

			foreach (var attack in finishedAttacks)
			{
				_pendingAttacks.Remove( attack );
				processedAttacks.Add( attack );

				if (attack.IsAttackingPlayer)
				{
					// we are attacking a player directly
					if (DealPlayerDamage(attack)) 
					{
						// there's a winner now
						PlayerDied(attack.Defender);
						// Stops at the first kill of a player. Other attacks that finished this
						// frame stay in _pendingAttacks unprocessed, and EndBattle makes Update
						// return from now on. The killing attack is still returned, so its events
						// and card deaths are processed.
						return processedAttacks;
					}

				}
				else
				{
					// we are attacking a card across from us.  But first, let's see if it's there.
					var defendingTableIndex = attack.ToIndex;
					var defendingCard = attack.Defender.Table[defendingTableIndex];
					if (defendingCard == null)
					{
						// The defending card was no longer on the table.  Deal no damage, but process Rampage.
						attack.CardHealthAtImpact = 0;
						TriggerRampageIfPossible( attack );
						continue;
					}

					// stun
					if (attack.StunDefender) 
					{
						attack.AttackingCard.ClaimStun();
						BattlePresenter.UpdateSpecialPowerMarkers( attack.Attacker == Player, attack.FromIndex );
						// HasShieldLeft only checks the shield and does not use it. A shielded
						// card is spared the stun, yet the attacker's stun charge is still spent.
						// The shield itself is claimed further down.
						if (!defendingCard.HasShieldLeft)
						{
							defendingCard.InflictStun( attack.AttackingCard.StunDuration );
							BattlePresenter.ReceiveStun(attack.Defender, attack.ToIndex, attack.AttackingCard.StunDuration);
						}
					}

					// poison
					if (attack.PoisonDefender) 
					{
						attack.AttackingCard.ClaimPoison();
						BattlePresenter.UpdateSpecialPowerMarkers( attack.Attacker == Player, attack.FromIndex );
						if (!defendingCard.HasShieldLeft )
						{
							AddRecurringAttack(attack, attack.AttackingCard.PoisonInfliction);
							BattlePresenter.ReceivePoison( attack.Defender, attack.ToIndex, attack.AttackingCard.PoisonInfliction.Duration );
						}
					}

					if (attack.DamageOverTime != null) 
					{
						if( attack.IsFinished( CurrentTime ) )
						{
							var isNewCard = !(defendingCard == attack.DefendingCard);
							// The card now in the slot differs from the one first targeted, so a
							// target-specific effect skips it entirely. The continue also skips
							// shield, damage and strike-back.
							if( attack.DamageOverTime.TargetSpecific() && isNewCard )
								continue;
							// Elapsed time is measured from the original StartTime, which
							// AddRecurringAttack copies unchanged. When DealDamage returns true,
							// another tick is queued.
							if( attack.DamageOverTime.DealDamage(CurrentTime - attack.StartTime) )
								AddRecurringAttack( attack, attack.DamageOverTime );
							if( attack.DamageOverTime.IsFinished(CurrentTime - attack.StartTime) )
								BattlePresenter.ReceiveRecurringEffect( attack.Defender, attack.ToIndex, attack.DamageOverTime.Trait );
						}
						
					}

					if (defendingCard.ClaimShield()) 
					{
						// shield absorbs the attack outright.
						BattlePresenter.UpdateSpecialPowerMarkers( attack.Defender == Player, defendingTableIndex );
						BattlePresenter.UseShield( attack.Defender == Player, defendingTableIndex );
						// An absorbed attack also skips strike-back, and ProcessDeadCards will
						// find the card unchanged.
						continue;
					}

					DealCardDamage(attack);

					// The strike-back charge is claimed even when the card is stunned. In that
					// case no counter-attack is queued, but the markers still update.
					if (defendingCard.ClaimStrikeBack()) 
					{
						// a strike back is a special attack to your attacking card. It deals damage back at your castle, but doesn't process
						// special effects (such as healing your opponent)
						if( !defendingCard.IsStunned ) 
						{
							// No StunDefender, PoisonDefender or DamageOverTime is set, so the
							// strike-back carries none of the attacker's special effects.
							PendingAttack strikeback = new PendingAttack () 
							{
								Attacker = attack.Defender,
								Defender = attack.Attacker,
								FromIndex = attack.ToIndex,
								ToIndex = attack.FromIndex,
								StartTime = CurrentTime,
								AttackingCard = defendingCard,
								IsAttackingPlayer = (attack.Attacker.Table[attack.FromIndex] == null)
							};
							_pendingAttacks.Add (strikeback);
							BattlePresenter.DoStrikeBackDamage( strikeback.Attacker, strikeback.FromIndex, strikeback.ToIndex );
						}
						BattlePresenter.UpdateSpecialPowerMarkers( attack.Defender == Player, defendingTableIndex );
					}
				}
			}
			

			return processedAttacks;
		}

		/// <summary>
		/// Deals damage from an attack to a card on the table
		/// </summary>
		/// <param name="attack"></param>
		protected void DealCardDamage(PendingAttack attack)
		{
			var attackDamage = attack.Damage;
			var defendingTableIndex = attack.ToIndex;
			var defendingCard = attack.Defender.Table[defendingTableIndex];

			// Health is recorded before damage and heals, because TriggerRampageIfPossible
			// compares Damage against it. With health 3 and damage 5, Rampage fires even if a heal
			// later keeps the card alive.
			attack.CardHealthAtImpact = defendingCard.CurrentHealth;
			defendingCard.CurrentHealth -= attackDamage;

			// Healer cards may give some extra health points
			CheckForHeals( attack.Defender, defendingTableIndex, defendingCard );

			BattlePresenter.TakeDamage(attack.Defender, defendingTableIndex, attackDamage);
		}

		/// <summary>
		/// Deals damage from the attack to the player on which the attack was directed
		/// </summary>
		/// <param name="attack"></param>
		/// <returns></returns>
		protected bool DealPlayerDamage(PendingAttack attack)
		{
			var player = attack.Defender;
			var attackDamage = attack.Damage;

			player.CurrentHealth -= attackDamage;
			BattlePresenter.PlayerTakesDamage(player, attackDamage, attack.ToIndex);
			return player.IsDead;
		}

		protected List<CardDiedEvent> ProcessDeadCards(List<PendingAttack> processedAttacks)
		{
			var cardsThatDied = new List<CardDiedEvent>();

			foreach (var attack in processedAttacks)
			{
				var defendingTableIndex = attack.ToIndex;
				var defendingCard = attack.Defender.Table[defendingTableIndex];
				if( defendingCard == null )
					continue; // defender has moved to a different index (probably the current one) in the mean time

				// if the defending card was kille, remove it from play
				if (defendingCard.IsDead && !cardsThatDied.Contains(x=>x.Card == defendingCard))
				{
					// discard dead cards
					attack.Defender.KillCard( defendingTableIndex );
					battlePresenter.KillCard( attack.Defender, defendingTableIndex );
					cardsThatDied.Add( new CardDiedEvent(attack.Defender, defendingCard, defendingTableIndex) );
					TriggerRampageIfPossible( attack );
				}
			}
			return cardsThatDied;
		}

		protected void PlayerDied(BattlePlayer playerThatDied)
		{
			// The side that died loses, and the result is written before EndBattle fires the end
			// event.
			_result.Result = playerThatDied.IsPlayer ? Battle.BattleResult.ResultType.OpponentWon : Battle.BattleResult.ResultType.PlayerWon;
			EndBattle();
		}

		protected void BattleTimedOut()
		{
			// Equal health counts as a win for the player.
			if (Player.CurrentHealth < Opponent.CurrentHealth)
				_result.Result = Battle.BattleResult.ResultType.OpponentWon;
			else
				_result.Result = Battle.BattleResult.ResultType.PlayerWon;

			_result.BattleTimedOut = true;

			EndBattle();
		}

		protected virtual void EndBattle()
		{
			_battleEnded = true;
			FireOnBattleDidEndEvent();
		}

		public void ApplyAndShowBattleResult()
		{
			// The result must be filled before it is applied and shown.
			FillBattleResult();
			ApplyBattleResults();
			battlePresenter.BattleEnded( _result );
		}

		protected virtual EndOfBattleSceneData CreateSceneData()
		{
			return new EndOfBattleSceneData();
		}

		protected virtual void FillSceneData(EndOfBattleSceneData sceneData)
		{
			sceneData.BattleResult = _result;
			// The pack opens straight away only when a reward instance exists.
			sceneData.ImmediatelyOpenPack = (_result.InstantiatedReward != null);
		}

		public void BattleEndAnimationEnded()
		{
			EndOfBattleSceneData sceneData = CreateSceneData();
			FillSceneData( sceneData );
			battlePresenter.ShowBattleResult( sceneData );
		}

		/// <summary>
		/// Player or opponent perform actions that aren't attacks or death sentences
		/// </summary>
		protected void ProcessActions() 
		{
			// Claim revives
			ClaimRevives(Player);
			ClaimRevives(Opponent);

			// Claim drains, before updating our energy
			ClaimDrains(Player);
			ClaimDrains(Opponent);

			ClaimAmbushes(Player);
			ClaimAmbushes(Opponent);
		}

		protected void ClaimRevives( BattlePlayer player )
		{
			for (var i=0; i<player.Table.Length; i++) 
			{
				var card = player.Table[i];
				if( card != null ) {
					
					if (card.ClaimRevive()) 
					{
						player.CurrentHealth += card.Properties.GetReviveAmountAtLevel(card.Level);
						BattlePresenter.ReceivePlayerHealth( player );
						BattlePresenter.UpdateSpecialPowerMarkers( player.IsPlayer, i );
						BattlePresenter.UseRevive(player.IsPlayer, i);
					}
				}
			}
		}
		protected void ClaimDrains( BattlePlayer player )
		{
			var drainedPlayers = false;
			var otherPlayer = OpponentOf( player );
			// Save previous value
			var previousEnergy = Mathf.Min(0, otherPlayer.CurrentEnergy);

			for (var i=0; i < player.Table.Length; i++) 
			{
				var card = player.Table[i];
				if( card != null ) {
					
					if (card.ClaimDrain()) 
					{
						otherPlayer.CurrentEnergy = Mathf.Max(previousEnergy, otherPlayer.CurrentEnergy - card.Properties.DrainAmount );
						// show a status effect above this card
						BattlePresenter.UpdateSpecialPowerMarkers( player.IsPlayer, i  );
						drainedPlayers = true;
					}
				}
			}

			if( drainedPlayers )
				BattlePresenter.RemovePlayerEnergy(otherPlayer);
		}
		protected void ClaimAmbushes( BattlePlayer player )
		{
			for (var i=0; i<player.Table.Length; i++) 
			{
				var card = player.Table[i];
				if( card != null ) {
					
					if (card.ClaimAmbush()) 
					{
						BattlePresenter.UpdateSpecialPowerMarkers( player.IsPlayer, i );
					}
				}
			}
		}

		/// <summary>
		/// Checks if cards near the defending card have the ability to heal. If so,
		///  healing is given to the defending card.
		/// </summary>
		protected void CheckForHeals(BattlePlayer battlePlayer, int defendingTableIndex, BattleCard defendingCard)
		{
			var wasHealed = 0f;

			// Heal check up, down, left and right of this card.
			foreach (CardProperties.Direction dir in System.Enum.GetValues (typeof (CardProperties.Direction))) {
				var adjacentTableIndex = defendingTableIndex + (int)dir;
				// Neighbours outside the table range are skipped. Each Direction value is added to
				// the index as an offset.
				if (adjacentTableIndex < 0 || adjacentTableIndex >= Constants.TableDeckSize)
					continue;

				var adjacentCard = battlePlayer.Table [adjacentTableIndex];

				if (adjacentCard != null) {
					if (adjacentCard.ClaimHeal(adjacentTableIndex,defendingTableIndex)) 
					{
						var healAmount = adjacentCard.HealAmount;
						wasHealed+=healAmount;

						Debug.LogFormat( "{0} healed {1} for {2} HP", adjacentTableIndex, defendingTableIndex, healAmount);
						defendingCard.CurrentHealth += healAmount;
						BattlePresenter.GiveHeal(battlePlayer, adjacentTableIndex, defendingTableIndex);
						BattlePresenter.UpdateHealMarkers( battlePlayer == Player, adjacentTableIndex );
					}
				}
			}

			// did the card get healed at all?  Don't flash a heal symbol if not
			if( !Mathf.Approximately( wasHealed, 0f ) )
				BattlePresenter.ReceiveHeal(battlePlayer, defendingTableIndex, wasHealed);
		}

		/// <summary>
		/// Increases the player and the opponent energy based on the energy gain per second and the time the experience lasted
		/// </summary>
		protected void IncreaseEnergy()
		{
			IncreaseEnergyOfPlayer( Player );
			IncreaseEnergyOfPlayer( Opponent );
			AiController.NotifyEnergyIncreased();
		}

		protected void IncreaseEnergyOfPlayer( BattlePlayer player )
		{
			// DeltaTime already includes the battle time scale. A gain of 2 per second with a
			// DeltaTime of 0.5 adds 1 energy before the energize factor.
			var energyAmount = player.EnergyGainPerSecond * DeltaTime;

			if (IsEnergized(player))
				energyAmount *= Constants.EnergizeRegenerationFactor;

			player.CurrentEnergy += energyAmount;
		}

		protected bool IsEnergized( BattlePlayer player )
		{
			var energized = false;

			for (int i = 0; i < player.Table.Length; i++) {
				var card = player.Table [i];
				if (card != null) {
					// ClaimEnergize is consumed here, once per non-paused frame. Any number of
					// energizing cards multiply the gain by the factor only once.
					if (card.ClaimEnergize ()) {
						BattlePresenter.UpdateSpecialPowerMarkers(card.IsPlayerCard, i);
						BattlePresenter.EnergizePlayed();
						energized = true;
					} else if (card.IsEnergizing())
						energized = true;
				}
			}

			return energized;
		}

		protected void UpdateCardTimers()
		{
			foreach (var card in TableCards)
				card.UpdateTime(DeltaTime);
		}

		protected void ShowPlayerDrawsCard( int index, PlayerCard card )
		{
			BattlePresenter.PlayerTakesCard( index, card, Player.Stack.ToArray() );
			NotifyPlayerDrewCard(index, card);
		}

		protected void ShowPlayerMovesHandCard(int fromIndex, int toIndex, PlayerCard card)
		{
			BattlePresenter.PlayerMovesHandCard( fromIndex, toIndex, card );
		}

		protected void NotifyPlayerDrewCard(int index, PlayerCard card)
		{
			FireOnPlayerDrewCardEvent(index);
		}

		protected void NotifyOpponentDrewCard(int index, PlayerCard card)
		{
			FireOnOpponentDrewCardEvent(index);
		}

		/// <summary>
		/// Starts an attack and adds an  entry to PendingAttacks IF there are no friendly cards in front of it.
		/// </summary>
		private void StartAttackIfPossible(int index, BattlePlayer player)
		{
			var card = player.Table[index];
			// The card queues one attack per attack direction, each aimed at the matching slot on
			// the other side.
			if (card != null && card.IsDeploymentComplete && card.IsAttackCooledDown)
			{
				foreach( var dir in card.OriginalCard.AttackDirections )
				{
					// Opponent offsets are mirrored so both sides attack toward each other. From
					// index 2 with a direction value of 1, the player targets 3 and the opponent
					// targets 1.
					int adjacentIndex = (player == Player) ? index + (int)dir : index - (int)dir;
					if( adjacentIndex < 0 || adjacentIndex >= Constants.TableDeckSize )
						continue;
					AddAttack( player, card, index, adjacentIndex );
				}
			}
		}

		private void TriggerRampageIfPossible(PendingAttack finishedAttack)
		{
			// attackers with Rampage get another attack after having killed their target
			if( finishedAttack.AttackingCard.HasRampageTrait 
				&& !finishedAttack.IsAttackingPlayer 
				&& finishedAttack.Damage > finishedAttack.CardHealthAtImpact )
			{
				AddRampageAttack( finishedAttack );
			}
		}

		private void AddAttack(BattlePlayer player, BattleCard attackingCard, int index, int targetIndex)
		{
			var defendingCard = OpponentOf(player).Table[targetIndex];
			var hasStun = attackingCard.HasStunLeft;
			var hasPoison = attackingCard.HasPoisonLeft;
			// an attack takes X seconds, depending on the attacking card.
			PendingAttack pendingAttack = new PendingAttack() {
				Attacker = player,
				Defender = OpponentOf(player),
				FromIndex = index,
				ToIndex = targetIndex,
				StartTime = CurrentTime,
				AttackingCard = attackingCard,
				DefendingCard = defendingCard,
				StunDefender = hasStun,
				PoisonDefender = hasPoison,
				IsAttackingPlayer = (defendingCard == null)
			};
			_pendingAttacks.Add( pendingAttack );
			attackingCard.StartAttack( float.NaN );

			if( pendingAttack.PoisonDefender )
				BattlePresenter.DoPoisonDamage(player, index, targetIndex);
			else
				BattlePresenter.DoDamage(player, index, targetIndex);
		}

		private void AddRampageAttack(PendingAttack attack)
		{
			RampageAttack rampage = new RampageAttack() 
			{
				Attacker = attack.Attacker,
				Defender = attack.Defender,
				FromIndex = attack.FromIndex,
				ToIndex = attack.ToIndex,
				StartTime = CurrentTime,
				AttackingCard = attack.AttackingCard,
				CardHealthAtImpact = attack.CardHealthAtImpact,
				IsAttackingPlayer = true
			};
			_pendingAttacks.Add( rampage );
			BattlePresenter.ShowRampageAttack( rampage.Defender, rampage.ToIndex );
		}

		private void AddRecurringAttack(PendingAttack attack, DamageOverTime damageOverTime)
		{
			if (damageOverTime == null)
				return;

			RecurringAttack recurringAttack = new RecurringAttack ()
			{
				Attacker = attack.Attacker,
				AttackingCard = attack.AttackingCard,
				DefendingCard = attack.DefendingCard,
				Defender = attack.Defender,
				FromIndex = attack.FromIndex,
				IsAttackingPlayer = attack.IsAttackingPlayer,
				StartTime = attack.StartTime,
				ToIndex = attack.ToIndex,
				DamageOverTime = damageOverTime,
				StunDefender = false,
				PoisonDefender = false,
			};
			_pendingAttacks.Add( recurringAttack );
		}

		#region Events

		private void SetPaused(bool paused)
		{
			// The event is raised only on an actual change, so a repeated Pause or Play is silent.
			if (_paused != paused) {
				_paused = paused;
				EventTools.Fire( OnBattlePausedEvent, _paused);
			}
		}

		protected void FireOnBattleWillStartEvent()
		{
			EventTools.Fire( OnBattleWillStartEvent );
		}
		protected void FireOnBattleDidStartEvent()
		{
			EventTools.Fire( OnBattleDidStartEvent );
		}
		protected void FireOnBattleDidEndEvent()
		{
			EventTools.Fire( OnBattleDidEndEvent );
		}
		protected void FireOnPlayerDrewCardEvent(int handIndex)
		{
			EventTools.Fire( OnPlayerDrewCardEvent, handIndex );
		}
		protected void FireOnPlayerCardPlayedEvent(int tableIndex)
		{
			EventTools.Fire( OnPlayerCardPlayedEvent, tableIndex );
		}
		protected void FireOnOpponentDrewCardEvent(int handIndex)
		{
			EventTools.Fire( OnOpponentDrewCardEvent, handIndex );
		}
		protected void FireOnOpponentCardPlayedEvent(int tableIndex)
		{
			EventTools.Fire( OnOpponentCardPlayedEvent, tableIndex );
		}
		protected void FireOnAttacksProcessedEvent(List<PendingAttack> processedAttacks)
		{
			EventTools.Fire( OnAttacksProcessedEvent, processedAttacks );
		}
		protected void FireOnCardsDiedEvent(List<CardDiedEvent> cardsThatDied)
		{
			EventTools.Fire( OnCardsDiedEvent, cardsThatDied );
		}

		#endregion

		#endregion
	}
}
