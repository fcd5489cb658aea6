/*
 * Holds a finished battle's outcome as settable data: the result kind, checkpoint, card-pack
 * reward, trophy counts before and after, previous league, coins, both online players and possible
 * tournament rewards.
 */
using System.Collections.Generic;
using MELROREN.Audio;
using MELROREN.CardPacks;
using MELROREN.Model;
using UnityEngine;

namespace MELROREN.Battle
{
	public class BattleResult
	{
		#region enum

		public enum ResultType
		{
			PlayerWon,
			OpponentWon,
			Tie
		}

		#endregion

		#region properties

		public ResultType Result { get; set; }

		/// <summary>
		/// True only when Result is ResultType.PlayerWon, so a Tie reads false just like
		/// OpponentWon; check Result directly to tell those apart.
		/// </summary>
		public bool PlayerWon
		{
			get { return Result == ResultType.PlayerWon; }
		}

		public CheckpointData Checkpoint { get; set; }

		public CardPackType RewardType { get; set; }

		public CardPack InstantiatedReward { get; set; }

		public bool DidHaveUnusedSlot { get; set; }

		public long TrophiesBefore { get; set; }

		public long TrophiesAfter { get; set; }

		public bool BattleTimedOut { get; set; }

		public int PreviousLeague { get; set; }

		public int GoodyCoins { get; set; }

		public OnlinePlayer OnlinePlayer { get; set; }

		public OnlinePlayer OnlineOpponent { get; set; }

		public List<Reward> TournamentPossibleRewards { get; set; }

		#endregion
	}
}
