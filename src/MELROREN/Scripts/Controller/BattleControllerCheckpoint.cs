using System;
using MELROREN.CardPacks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;
using MELROREN.Tutorial;
using UnityEngine;

namespace MELROREN.Controller
{
	/// <summary>
	/// The controller responsible for all game logic in the battle against an bot opponent. 
	/// </summary>
	public class BattleControllerCheckpoint : BattleControllerRegular
	{
		public CheckpointData CheckPoint{ get; private set;}

		public override void PlayerGivesUp()
		{
			base.PlayerGivesUp();
			MonoBehaviourSingleton<Tracking>.Instance.TrackEvent( EventIDs.ArenaGiveUp, CheckPoint.GlobalCheckpointIndex );
		}

		public override void PlayerRestarts()
		{
			base.PlayerRestarts();
			MonoBehaviourSingleton<Tracking>.Instance.TrackEvent( EventIDs.ArenaRestart, CheckPoint.GlobalCheckpointIndex );
			var player = BattlePlayer.CreatePlayerBattlePlayer( RootController.Instance.Player);
			var opponent = BattlePlayer.CreateOpponentForCheckpoint( CheckPoint );
			ISceneData sceneData = new BattleSceneData(player, opponent, CheckPoint);
			RegularLoader.LoadScene("BattleView", sceneData);
		}

		public void SetupBattle(BattleSceneData battle)
		{
			if( Player != null )
				Debug.LogError("Player is set more than once. Overriding existing Player.");

			SetupBattleWithPlayers(battle.Player, battle.Opponent);

			CheckPoint = battle.Checkpoint;
			battlePresenter.SetBackgroundIndex( CheckPoint.TerritoryIndex );

			// Only override opponent energyspeed if this is the first time we're competing against this checkpoint
			if (CheckPoint.TimesWon <= 0)
				Opponent.EnergyGainPerSecond = CheckPoint.Properties.OpponentEnergyGainPerSecond;

		}

		protected override void FillBattleResult()
		{
			_result.Checkpoint = CheckPoint;

			if( _result.PlayerWon )
			{
				bool wonBossBattle = CheckPoint.IsBossCheckpoint();

				if (wonBossBattle && 
				    CheckPoint.TimesWon == 0 && 
				    CheckPoint.Properties.HasFirstVictoryReward) 
				{
					// This first victory card pack reward is instantiated and NOT added to the list of
					//  card pack promises.  But it WILL show up instantly in the end of battle view
					var rewardCard = CheckPoint.Properties.FirstVictoryRewardCard;
					var coins = CheckPoint.Properties.FirstVictoryRewardCoins;
					_result.InstantiatedReward = CardPackRootController.CreateSingleCardCardPack(rewardCard,1,coins,CardFoundSource.Campaign);
					_result.RewardType = _result.InstantiatedReward.Properties.PackType;
				}
				else 
				{
					TutorialController tutorialController = RootController.Instance.TutorialController;
					if (!tutorialController.IsTutorialCardPack2Given) {
						tutorialController.IsTutorialCardPack2Given = true;
						_result.RewardType = CardPackType.Tutorial2;
					} else {
						var possiblePacks = wonBossBattle ? CardPack.WinnablePacksBoss : CardPack.WinnablePacksRegular;
						_result.RewardType = CardPack.GetWeightedRandomPackType(possiblePacks);
					}
				}

				// Battles sometimes give you a goody with increased reward
				if( CheckPoint.ClaimGoody()) {

					var campaignProperties = new CampaignProperties();
					var coinPercentage = UnityEngine.Random.Range(campaignProperties.GoodyCoinMinPercentage, campaignProperties.GoodyCoinMaxPercentage);
					_result.GoodyCoins = Mathf.RoundToInt( coinPercentage * _result.Checkpoint.Properties.CoinRewardAmount );
				}
			}
		}

		protected override void ApplyBattleResults()
		{
			if( _result.PlayerWon )
			{
				CardPackRootController cardPackRootController = RootController.Instance.CardPackController;
				cardPackRootController.AddFreeVictoryPackProgress();

				// keep track of whether we have an unused slot, so we can
				//  display a message on the InBattleResultPresenter, but only when we do win
				if (_result.InstantiatedReward != null) {
					_result.InstantiatedReward.Apply();
				} else {
					_result.DidHaveUnusedSlot = cardPackRootController.AddCardPackPromise(_result.RewardType,CheckPoint.Properties.TerritoryNumber);
				}

				RootController.Instance.GameSparksControllerGame.SendCampaignBattleWonEvent(CheckPoint.TerritoryNumber, CheckPoint.CheckpointNumber, RootController.Instance.Player.ActiveBattleDeck);
			}
			else
			{
				RootController.Instance.GameSparksControllerGame.SendCampaignBattleLostEvent(CheckPoint.TerritoryNumber, CheckPoint.CheckpointNumber, RootController.Instance.Player.ActiveBattleDeck);
			}

			RootController.Instance.Player.OnBattleEnded( _result );

			CheckPoint.BattleEnded( _result.PlayerWon );

			RootController.Instance.SaveAll();
		}

		protected override void FillSceneData(EndOfBattleSceneData sceneData)
		{
			base.FillSceneData(sceneData);
			sceneData.AskForLocalNotificationPermission = (_result.PlayerWon && CheckPoint.TerritoryIndex>0 || CheckPoint.CheckpointIndex >= 2);
		}
	}
}
