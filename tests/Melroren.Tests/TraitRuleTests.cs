/*
 * Checks each card trait in a real battle scene. Battle builds both decks from "name" or
 * "name:level" strings and turns the opponent AI off. Play puts a named card from a side's hand
 * onto a slot with full energy. The battle then runs for a set number of seconds, and the tests
 * compare health or energy against values derived from the card stats. Each side starts with 100
 * health, and the run times are picked around the 2 s deploy and 0.5 s impact timings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.SceneLoading;
using Xunit;

namespace Melroren.Tests
{
	/// <summary>
	/// The rules of the cards' traits, one case each, in a battle between two decks of the shipped cards whose opponent AI is
	/// off: each side plays its cards where the case says (the shipped timings: deploy 2 s, impact 0.5 s after an attack starts).
	/// </summary>
	[Collection("Engine")]
	public class TraitRuleTests
	{
		/// <summary>
		/// Set by Battle; every test calls Battle before Play or any assert on the battle.
		/// </summary>
		private BattleControllerBase _battle;

		public TraitRuleTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		// Cards are "name" or "name:level".
		private void Battle(string[] playerCards, string[] opponentCards)
		{
			var view = BattleView.Load(new EnduranceBattleSceneData(Deck(playerCards, true), Deck(opponentCards, false)));
			_battle = view.Controller;
			// With the AI off, the opponent plays only what the test plays for it.
			_battle.AiController.SetEnabled(false);
		}

		private static BattlePlayer Deck(string[] cards, bool isPlayer)
		{
			var deck = cards.Select(name =>
			{
				var parts = name.Split(':');
				var card = new PlayerCard(parts[0]);
				// "archer:3" gives an archer at level 3; a bare name gives level 1.
				card.SetLevel(parts.Length > 1 ? int.Parse(parts[1]) : 1);
				return card;
			}).ToList();
			// Each side gets 100 health, which the asserts on player health rely on.
			return BattlePlayer.CreateFromDeck(deck, 100, isPlayer);
		}

		// Plays the side's card of that name into the slot, with the energy it costs.
		private BattleCard Play(bool player, string name, int slot)
		{
			var side = player ? _battle.Player : _battle.Opponent;
			// FindIndex gives -1 when the side has no such card in hand, and the play below then
			// has to succeed for the test to go on.
			int hand = Array.FindIndex(side.Hand, card => card != null && card.Name == name);
			// Energy is topped up so a card's cost never blocks the play.
			side.CurrentEnergy = side.MaxEnergy;
			Assert.True(player ? _battle.PlayerPlaysCard(hand, slot) : _battle.OpponentPlaysCard(hand, slot));
			return side.Table[slot];
		}

		[Fact]
		public void ShieldAbsorbsTheFirstHitOnly()
		{
			Battle(new[] { "archer" }, new[] { "guard" });
			Play(true, "archer", 1);
			var guard = Play(false, "guard", 1);

			// At 3 s the first hit has landed, 2 s deploy plus 0.5 s impact, and the shield took
			// it all.
			BattleView.Run(3);
			Assert.Equal(guard.MaxHealth, guard.CurrentHealth);
			// By 5 s the second hit lands in full.
			BattleView.Run(2);
			Assert.Equal(guard.MaxHealth - 6, guard.CurrentHealth);
		}

		[Fact]
		public void StrikeBackHitsTheAttackerOnceWhereverItAttacksFrom()
		{
			Battle(new[] { "archer:3" }, new[] { "warrior" });
			var archer = Play(true, "archer", 0);
			var warrior = Play(false, "warrior", 1);

			BattleView.Run(5.2f);

			// The archer hit twice by 5.2 s, but is hurt by the warrior's attack only once.
			Assert.Equal(warrior.MaxHealth - 2 * archer.Attack, warrior.CurrentHealth);
			Assert.Equal(archer.MaxHealth - warrior.Attack, archer.CurrentHealth);
		}

		[Fact]
		public void MultipleAttackDirectionsHitEveryCardAndTheEmptySlotsPlayer()
		{
			Battle(new[] { "archer:3" }, new[] { "archer", "scout" });
			var archer = Play(true, "archer", 1);
			var left = Play(false, "archer", 0);
			var right = Play(false, "scout", 2);

			// At 2.8 s one hit has landed, at 2.5 s, on both opposing cards and, through the empty
			// slot in front, on the opponent.
			BattleView.Run(2.8f);

			Assert.Equal(left.MaxHealth - archer.Attack, left.CurrentHealth);
			Assert.Equal(right.MaxHealth - archer.Attack, right.CurrentHealth);
			Assert.Equal(100 - archer.Attack, _battle.Opponent.CurrentHealth);
		}

		[Fact]
		public void StunHoldsTheDefendersNextAttack()
		{
			Battle(new[] { "alchemist:2" }, new[] { "archer" });
			var alchemist = Play(true, "alchemist", 1);
			var archer = Play(false, "archer", 1);

			// At 3.7 s the first hit has stunned the defending archer.
			BattleView.Run(3.7f);
			Assert.True(archer.IsStunned);
			BattleView.Run(1.3f);
			// without the stun the archer's second hit would have landed at 4.5 s
			Assert.Equal(alchemist.MaxHealth - archer.Attack, alchemist.CurrentHealth);
		}

		[Fact]
		public void PoisonTicksItsDamageAfterTheFirstHitOnly()
		{
			Battle(new[] { "assassin" }, new[] { "dragon" });
			var assassin = Play(true, "assassin", 1);
			var dragon = Play(false, "dragon", 1);

			BattleView.Run(5.3f);
			// One hit plus three poison ticks of 2, so 6 extra damage.
			Assert.Equal(dragon.MaxHealth - assassin.Attack - 3 * 2, dragon.CurrentHealth);
			BattleView.Run(2.5f);
			// A second hit by 7.8 s adds its attack but no new ticks: still 6 from poison.
			Assert.Equal(dragon.MaxHealth - 2 * assassin.Attack - 3 * 2, dragon.CurrentHealth);
		}

		[Fact]
		public void OpponentHealerHealsInItsMirroredDirectionOnce()
		{
			// a healer that heals to its right only, as the server may set it
			RootController.Instance.PropertiesManager.GetOverriddenProperties("gamesparks").SetProperties(
				new Dictionary<string, string> { { "healer.healDirection", "R" } });
			Battle(new[] { "archer" }, new[] { "archer", "healer" });
			var archer = Play(true, "archer", 0);
			var target = Play(false, "archer", 0);
			Play(false, "healer", 1);

			BattleView.Run(3);
			// The healer restores 3 once; at 3 s one hit is offset by it.
			Assert.Equal(target.MaxHealth - archer.Attack + 3, target.CurrentHealth);
			BattleView.Run(2);
			// After two hits the heal is still only 3, so it does not repeat.
			Assert.Equal(target.MaxHealth - 2 * archer.Attack + 3, target.CurrentHealth);
		}

		[Fact]
		public void RampageSendsTheDamageLeftAfterAKillToThePlayer()
		{
			Battle(new[] { "knight" }, new[] { "archer" });
			var knight = Play(true, "knight", 1);
			var archer = Play(false, "archer", 1);
			// Leaves the archer with 5 health, so a knight with attack 8, say, kills it and sends
			// 3 on to the opponent.
			archer.CurrentHealth = 5;

			BattleView.Run(4);

			Assert.Null(_battle.Opponent.Table[1]);
			Assert.Equal(100 - (knight.Attack - 5), _battle.Opponent.CurrentHealth);
		}

		[Fact]
		public void ReviveGivesItsOwnerHealthOnceDeployed()
		{
			Battle(new[] { "dragon" }, new string[0]);
			_battle.Player.CurrentHealth = 50;
			Play(true, "dragon", 1);

			BattleView.Run(3.8f);
			// At 3.8 s the dragon has not yet deployed and the owner's health is unchanged.
			Assert.Equal(50, _battle.Player.CurrentHealth);
			BattleView.Run(4);
			// Once deployed, it gives its owner 10 health.
			Assert.Equal(60, _battle.Player.CurrentHealth);
		}

		[Fact]
		public void DrainTakesTheOpponentsEnergyOnceDeployed()
		{
			Battle(new[] { "berserker" }, new string[0]);
			Play(true, "berserker", 1);
			// With no energy gain, any change can only come from the drain.
			_battle.Opponent.EnergyGainPerSecond = 0;
			_battle.Opponent.CurrentEnergy = 5;

			BattleView.Run(2.8f);
			Assert.Equal(5, _battle.Opponent.CurrentEnergy);
			BattleView.Run(3);
			// Deploying takes one point of the opponent's energy.
			Assert.Equal(4, _battle.Opponent.CurrentEnergy);
		}

		[Fact]
		public void EnergizeDoublesTheEnergyGainForItsDuration()
		{
			Battle(new[] { "shaman" }, new string[0]);
			Play(true, "shaman", 1);

			BattleView.Run(3.5f);
			_battle.Player.CurrentEnergy = 0;
			BattleView.Run(1);
			// The base gain is 0.5 per second, doubled to 1.0 while energize lasts, checked to
			// three decimals.
			Assert.Equal(2 * 0.5f, _battle.Player.CurrentEnergy, 3);
			BattleView.Run(5);
			_battle.Player.CurrentEnergy = 0;
			BattleView.Run(1);
			// Five seconds later the effect has ended and the gain is back to 0.5.
			Assert.Equal(0.5f, _battle.Player.CurrentEnergy, 3);
		}

		[Fact]
		public void AmbushDeploysInItsShortTime()
		{
			Battle(new[] { "scout" }, new string[0]);
			var scout = Play(true, "scout", 1);

			BattleView.Run(1.2f);

			// At 1.2 s, before a normal 2 s deploy could have finished, the scout has already hit
			// the opponent through the empty slot.
			Assert.Equal(100 - scout.Attack, _battle.Opponent.CurrentHealth);
		}
	}
}
