/*
 * Runs an online tournament battle from scene data that holds both online players and the previous
 * league. FillBattleResult copies those into the result and builds a list of possible rewards:
 * card rewards drawn from the opponent's reward properties plus a fixed number of random coin
 * rewards. When a tournament exists, applying results computes trophies before and after from the
 * opponent's win or lose delta. It then reports the match to the tournament controller with a
 * callback that tracks the outcome, and saves everything.
 */
using System.Collections.Generic;
using MELROREN.Battle;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;
using UnityEngine;
using GameSparks;


namespace MELROREN.Controller
{
public class BattleControllerTournament : BattleControllerRegular
{
	/// <summary>
	/// Kept from SetupBattle because FillBattleResult reads the online players, league and reward
	/// properties from it, so SetupBattle has to run first.
	/// </summary>
	private TournamentBattleSceneData _sceneData; 


	public BattleControllerTournament () : base ()
	{

	}


    public void SetupBattle (TournamentBattleSceneData battle)
	{
		_sceneData = battle; 
		SetupBattleWithPlayers (battle.Player.BattlePlayer, battle.Opponent.BattlePlayer); 
	}


	protected override void FillBattleResult ()
	{
		_result.OnlinePlayer = _sceneData.Player; 
		_result.OnlineOpponent = _sceneData.Opponent;
		_result.PreviousLeague = _sceneData.PreviousLeague;
		_result.TournamentPossibleRewards = new List<Reward> ();

		BattleRewardProperties rewardProperties = _sceneData.Opponent.RewardProperties; 

		// Card rewards
		List<CardProperties> possibleRewards = rewardProperties.GetRandomCardRewards (Constants.TournamentCardRewardCount);
		// Loops over the cards actually returned rather than the requested count.
		int count = possibleRewards.Count; 
		for (int i = 0; i < count; ++i)
		{
			CardProperties props = possibleRewards[i]; 
			// Each card reward is a single copy of the card, marked as found in a tournament.
			CardReward cardReward = new CardReward (props.BaseKey, CardFoundSource.Tournament, 1); 
			_result.TournamentPossibleRewards.Add (cardReward);
		}

		// Coin rewards
		for (int i = 0; i < Constants.TournamentCoinRewardCount; ++i)
		{
			// A new random amount is drawn for each coin reward, so the coin amounts can differ.
			int amount = rewardProperties.GetRandomCoinsReward (); 
			CoinReward coinReward = new CoinReward (amount); 
			_result.TournamentPossibleRewards.Add (coinReward);
		}
	}


	protected override void ApplyBattleResults ()
	{
        Model.Player player = RootController.Instance.Player; 

		// Update online tournament
		if (RootController.Instance.GameSparksControllerGame.TournamentController.HasTournament)
		{
            TournamentController tournament = RootController.Instance.GameSparksControllerGame.TournamentController;

			// Trophies after the match are computed here from the opponent's deltas. For example,
			// 100 before with a win delta of 12 gives 112, and with a lose delta of 8 gives 92.
			_result.TrophiesBefore = tournament.CurrentTournament.Trophies;

			if (_result.PlayerWon)
			{
				_result.TrophiesAfter = _result.TrophiesBefore + _result.OnlineOpponent.TrophiesDeltaWin;
				tournament.WinMatch (player, _result.OnlineOpponent, BattleWonCallback);
			}
			else
			{
				_result.TrophiesAfter = _result.TrophiesBefore - _result.OnlineOpponent.TrophiesDeltaLose;
				tournament.LoseMatch (player, _result.OnlineOpponent, BattleLostCallback);
			}
		}

		// Saving runs whether or not a tournament exists and does not wait for the match
		// callbacks.
		RootController.Instance.SaveAll ();
	}


	void BattleWonCallback (GameSparksControllerBase.Result result)
	{
		// Sometimes battle controller is null when the user exits the battle before the result comes
		if (this == null)
		{ return; }

        // A failed server response tracks nothing.
        if (result.Success == false)
        { return; }

        Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.TournamentBattleWon)
            .FormatAction(GetLeague())); 
	}


    void BattleLostCallback(GameSparksControllerBase.Result result)
	{
		// Sometimes battle controller is null when the user exits the battle before the result comes
		if (this == null)
		{ return; }

        if (result.Success == false)
        { return; }

        Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.TournamentBattleLost)
            .FormatAction(GetLeague())); 
    }


    /// <summary>
    /// Takes the lower of the league stored at battle start and the current league, then adds one.
    /// For example, a previous league of 2 and a current league of 3 give 3.
    /// </summary>
    int GetLeague ()
    {
        int oldLeague = _result.PreviousLeague; 
        int currentLeague = RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament.League; 
        int league = Mathf.Min (oldLeague, currentLeague) + 1;
        return league; 
	}
}

}
