/*
 * Runs an endurance battle on top of the regular battle flow. While the battle runs it records the
 * base key of every card the player plays. When results are applied after a win, it marks each
 * recorded card as used on the endurance controller, tracks the win and hands off to the endurance
 * controller's BattleWon; a loss only tracks the event. The record is filled through the
 * played-card event subscribed in Start and dropped in OnDestroy, and it is emptied on reset,
 * give-up and restart so no keys carry into a later battle.
 */
using System.Collections.Generic;
using MELROREN.Battle;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;

namespace MELROREN.Controller
{
public class BattleControllerEndurance : BattleControllerRegular
{
   	/// <summary>
   	/// Holds base keys rather than card instances, so playing two copies of the same card records
   	/// it once.
   	/// </summary>
   	private HashSet<string> _playerCardsPlayed = new HashSet<string> ();

	public BattleControllerEndurance ()
	{
	}


	public void Start ()
	{
		OnPlayerCardPlayedEvent += OnPlayerPlayedCard;
	}
	

	public void OnDestroy ()
	{
		OnPlayerCardPlayedEvent -= OnPlayerPlayedCard;
	}

	
	public void SetupBattle (EnduranceBattleSceneData sceneData)
	{
		SetupBattleWithPlayers (sceneData.Player, sceneData.Opponent); 
	}


	public override void Reset ()
	{
		base.Reset ();
		_playerCardsPlayed.Clear (); 
	}


	public override void PlayerGivesUp ()
	{
		base.PlayerGivesUp ();
		_playerCardsPlayed.Clear (); 
	}


	public override void PlayerRestarts ()
	{
		base.PlayerRestarts ();
		_playerCardsPlayed.Clear (); 

        // A restart builds fresh players: the player from the endurance deck at the player's max
        // health, the opponent from the endurance controller. It then reloads the BattleView scene
        // with them.
        EnduranceController controller = RootController.Instance.EnduranceController;
		BattlePlayer player = BattlePlayer.CreateFromDeck (controller.EnduranceBattleDeck, RootController.Instance.Player.MaxHealth, 
			true); 
		BattlePlayer opponent = controller.RestartBattle ();
		EnduranceBattleSceneData sceneData = new EnduranceBattleSceneData (player, opponent); 
		SceneLoading.RegularLoader.LoadScene ("BattleView", sceneData);
	}


	protected override void ApplyBattleResults ()
	{
		EnduranceController controller = RootController.Instance.EnduranceController; 

		// Track endurance battle results
		if (_result.PlayerWon)
		{
			// Mark cards as used
			foreach (string key in _playerCardsPlayed)
			{ 
				controller.SetCardUsed (key);  
			}

			RootController.Instance.GameSparksControllerGame.Tracking.Track( GameSparks.GameSparksTrackingEvents.EnduranceBattleWon, null );

            Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.EnduranceBattleWon)
				.FormatAction(controller.CurrentDifficulty, controller.CurrentTierIndex));

			// Set to true when at least one card pack slot is free, read before BattleWon applies
			// the win.
			_result.DidHaveUnusedSlot = !RootController.Instance.CardPackController.AllSlotsFull;

			// Actually apply battle results
			controller.BattleWon();
		}
		else
		{
			RootController.Instance.GameSparksControllerGame.Tracking.Track( GameSparks.GameSparksTrackingEvents.EnduranceBattleLost, null );

			Tracking.Instance.TrackEvent (new EventBuilder (EventIDs.EnduranceBattleLost)
				.FormatAction (controller.CurrentDifficulty, controller.CurrentTierNumber));
		}
	}


	protected override void FillBattleResult ()
	{
	}


	void OnPlayerPlayedCard (int tableIndex)
	{
		// Looks up the card on the player's table at the index passed by the event and keeps only
		// its base key.
		_playerCardsPlayed.Add (Player.Table [tableIndex].Properties.BaseKey);
	}


}

}
