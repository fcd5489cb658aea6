using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.SceneLoading;
using MELROREN.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Melroren.Tests
{
	[Collection("Engine")]
	public class CampaignMapTests
	{
		public CampaignMapTests()
		{
			TestGame.NewDevice();
			TestGame.Start();
		}

		private static CampaignController Campaign
		{
			get { return RootController.Instance.CampaignController; }
		}

		private static CheckpointAlert ShownCheckpointAlert()
		{
			Assert.True(AlertController.Instance.IsAlertShowing<CheckpointAlert>());
			return OnlineGame.Alert<CheckpointAlert>();
		}

		[Fact]
		public void CheckpointChosenOnTheMapStartsItsBattle()
		{
			var scene = MainView.Create();
			OnlineGame.Frames(2);

			scene.Click(scene.Territory(1));
			OnlineGame.Frames(2);
			Assert.False(AlertController.Instance.IsAlertShowing());
			Assert.False(scene.Territory(1).CheckpointPresenters[0].gameObject.activeSelf);

			scene.Click(scene.Territory(0));
			OnlineGame.Frames(2);
			CheckpointAlert alert = ShownCheckpointAlert();
			Assert.False(alert.transform.Find("nextButton").GetComponent<Button>().interactable);
			Assert.Equal("+15", alert.transform.Find("coinsAmount").GetComponent<TextMeshProUGUI>().text);

			alert.OnBattleClicked();
			OnlineGame.Frames(1);

			Assert.Equal("BattleView", SceneManager.GetActiveScene().name);
			var data = (BattleSceneData)Loader.CurrentSceneData;
			Assert.Same(Campaign.GetCheckpoint(0, 0), data.Checkpoint);
			var opponentCards = data.Opponent.Stack.ConvertAll(card => card.Name);
			opponentCards.Sort();
			Assert.Equal(new List<string> { "archer", "dragon", "guard", "healer", "knight", "scout", "shaman", "warrior" }, opponentCards);
		}

		[Fact]
		public void BeatenBossUnlocksTheNextTerritoryWhichTheMapShowsWithItsTutorial()
		{
			foreach (CheckpointData checkpoint in Campaign.GetTerritory(0).Checkpoints)
			{
				checkpoint.BattleEnded(true);
			}
			var scene = MainView.Create();
			OnlineGame.Frames(2);
			Assert.True(scene.Territory(1).CheckpointPresenters[0].gameObject.activeSelf);

			scene.Click(scene.Territory(0));
			OnlineGame.Frames(2);
			CheckpointAlert alert = ShownCheckpointAlert();
			Button previous = alert.transform.Find("previousButton").GetComponent<Button>();
			Button next = alert.transform.Find("nextButton").GetComponent<Button>();
			Assert.True(next.interactable);
			Assert.False(previous.interactable);

			alert.FireNextClickedEvent();
			OnlineGame.Frames(2);
			Assert.False(next.interactable);
			Assert.True(previous.interactable);
			Assert.Equal("BattlegroundTutorial", RootController.Instance.TutorialController.CurrentTutorial);
			for (int step = 0; step < 4; step++)
			{
				scene.Tutorial.OnScreenClicked();
			}
			Assert.True(RootController.Instance.TutorialController.HasFinishedTutorial("BattlegroundTutorial"));

			alert.OnBattleClicked();
			OnlineGame.Frames(1);
			Assert.Same(Campaign.GetCheckpoint(1, 0), ((BattleSceneData)Loader.CurrentSceneData).Checkpoint);
		}
	}
}
