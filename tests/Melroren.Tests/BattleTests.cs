using System;
using System.Collections.Generic;
using MELROREN.Battle;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.EndOfBattle;
using MELROREN.Model;
using MELROREN.SceneLoading;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class BattleTests : IDisposable
	{
		private readonly List<string> _exceptions = new List<string>();

		public BattleTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
			Application.logMessageReceived += OnLog;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception)
				_exceptions.Add(condition + "\n" + stackTrace);
		}

		private static void RunUntil(Func<bool> condition, float maxSeconds = 120)
		{
			for (float t = 0; !condition(); t += 0.1f)
			{
				Assert.True(t < maxSeconds, "timed out");
				EngineHost.Frame(0.1f);
			}
		}

		private static BattlePlayer OpponentWithoutCards(float health)
		{
			return BattlePlayer.CreateFromDeck(new List<PlayerCard>(), health, false);
		}

		[Fact]
		public void CheckpointBattleWonByTheDeployedCardCountsTheWinGivesCoinsAndAPackAndGoesToMain()
		{
			var root = RootController.Instance;
			var checkpoint = root.CampaignController.GetCheckpoint(0, 0);
			long coins = root.Player.Coins;
			// as CheckpointAlert.StartBattle loads it
			RegularLoader.LoadScene("BattleView", new BattleSceneData(BattlePlayer.CreatePlayerBattlePlayer(root.Player), OpponentWithoutCards(30), checkpoint));
			EngineHost.Frame(0.1f);
			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);

			var view = BattleView.Create();
			RunUntil(() => view.Checkpoint.IsStarted);
			Assert.True(view.Checkpoint.PlayerPlaysCard(0, 1));
			RunUntil(() => view.Checkpoint.IsEnded);

			Assert.True(view.Checkpoint.Opponent.IsDead);
			Assert.Equal(1, checkpoint.TimesWon);
			Assert.Equal(coins + checkpoint.Properties.CoinRewardAmount, root.Player.Coins);
			Assert.Equal(CardPackType.Tutorial2, root.CardPackController.GetOccupiedSlots()[0].Type);

			var victory = view.Checkpoint.EndOfBattlePresenter.GetComponentInChildren<VictoryScreenPresenter>(true);
			RunUntil(() => victory.gameObject.activeInHierarchy);
			victory.OnContinueButtonClicked();
			EngineHost.Frame(0.1f);
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Empty(_exceptions);
		}
	}
}
