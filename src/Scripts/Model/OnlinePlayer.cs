/*
 * Describes a player as seen in an online battle: a battle-ready BattlePlayer plus name, trophies,
 * trophy changes for a win or a loss, level and reward properties. The properties can only be set
 * inside the class, so their values come from the static factories. These build a player from
 * explicit values, from the local player and the current tournament, or at random for testing.
 */
using UnityEngine;
using IXBERO.Localization;
using IXBERO.Storage;

using System;
using System.Collections.Generic;
using System.Linq;
using MELROREN.Controller;
using MELROREN.GameSparks;

namespace MELROREN.Model
{
	public class OnlinePlayer
	{
		public OnlinePlayer(){}

		public BattlePlayer BattlePlayer{ get; private set; }
		public string Name { get; private set; }
		public int Trophies { get; private set; }
		public int TrophiesDeltaWin{ get; private set; }
		public int TrophiesDeltaLose{ get; private set; }

		public int Level { get; private set; }
		public BattleRewardProperties RewardProperties{ get; private set; }

        public static OnlinePlayer Create(List<PlayerCard> battleDeck, int level, string name, int trophies, int trophiesDeltaWin, int trophiesDeltaLose, BattleRewardProperties rewardProperties)
        {
            // Health comes from PlayerProperties at the given level, so the level argument sets
            // both Level and the battle player's health.
            var props = new MELROREN.Properties.PlayerProperties();
			return new OnlinePlayer ()
			{
				BattlePlayer = BattlePlayer.CreateFromDeck(battleDeck, props.GetPlayerHealthAtLevel (level), false),
				Name = name,
				Trophies = trophies,
				TrophiesDeltaWin = trophiesDeltaWin,
				TrophiesDeltaLose = trophiesDeltaLose,
				Level = level,
				RewardProperties = rewardProperties,
			};
		}

		/// <summary>
		/// Returns null after logging an error when there is no tournament controller or its state
		/// is not available, so callers must check the result. This path leaves TrophiesDeltaWin
		/// and TrophiesDeltaLose at 0 and RewardProperties at null.
		/// </summary>
		public static OnlinePlayer CreateFromPlayer(Player player) {
			string playerName = null;
			var authenticator = RootController.Instance.GameSparksControllerForever.Authenticator;
			if (authenticator.IsLoggedIn)
			{
				playerName = authenticator.DisplayName;
			}

			// Check if player name is null or empty
			if (string.IsNullOrEmpty(playerName))
			{
				playerName = Localization.Key("ALDEFEN_MENU_YOU").Translate();
			}

			var tournamentController = RootController.Instance.GameSparksControllerGame.TournamentController;
			if(tournamentController == null || !tournamentController.StateAvailable) {
				UnityEngine.Debug.LogError("[OnlinePlayer] Unable to create OnlinePlayer, no (running) tournament data available!");
				return null;
			}

			var currentTournament = tournamentController.CurrentTournament;

			return new OnlinePlayer()
			{
				BattlePlayer = BattlePlayer.CreatePlayerBattlePlayer(player),
				Name = playerName,
				Trophies = (int)currentTournament.Trophies,
				Level = player.Level,
			};
		}

		[Obsolete("Only use this for testing, debugging and prototyping",false)]
		public static OnlinePlayer CreateRandomPlayer()
		{
			var player = RootController.Instance.Player;
			var trophies = (int)player.Trophies;
			var level = player.Level;

			// UnityEngine.Random.Range with int bounds excludes the maximum, so trophies of 50
			// give 40 to 59. A level of 1 gives 0 to 2, because the lower bound is clamped at 0.
			return new OnlinePlayer()
			{
				BattlePlayer = BattlePlayer.CreateRandomOpponent(),
				Name = "Fake opponent",
				Trophies = UnityEngine.Random.Range(Math.Max(0, trophies - 10), trophies + 10),
				Level = UnityEngine.Random.Range(Math.Max(0, level - 2), level + 2),
			};
		}
	}
}
