/*
 * Shared battle flow used by the endurance and tournament controllers. Each reset takes the battle
 * duration from battle properties and disables interaction on the presenter. The battle ends when
 * the timer reaches zero, and give-up and restart first set a result and then end it. Ending runs
 * at most once and then applies and shows the result. A text dump of both players' health, energy
 * and table cards can also be built.
 */
using System.Text;
using MELROREN.Battle;
using MELROREN.Model;
using UnityEngine;
using MELROREN.Properties;
using MELROREN.GameSparks;


namespace MELROREN.Controller
{
/// <summary>
/// Regular battle controller.
/// Handles basic things for all battles: battle time tracking and restart/give up button processing.
/// </summary>
public abstract class BattleControllerRegular : BattleControllerBase
{
	float _battleTime; 


	protected BattleControllerRegular () : base ()
	{
	}


	public override void Reset ()
	{		
		base.Reset();

		// A new BattleProperties instance is read on every reset, so each reset picks up the
		// configured duration again.
		BattleProperties battleProperties = new BattleProperties (); 
		BattleDurationInSeconds = battleProperties.BattleDurationInSeconds; 

        battlePresenter.SetInteractionEnabled(false);
	}


	protected override void EndBattle ()
	{
		// a battle ends once: a retry after the end must not apply its result again
		if (IsEnded)
			return;
		base.EndBattle();
		ApplyAndShowBattleResult();
	}


	protected override void UpdateTime ()
	{
		base.UpdateTime ();

		// Battle is over when time runs out
		if (BattleSecondsLeft <= 0)
		{
			BattleTimedOut ();
			return; 
		}
	}


	public virtual void PlayerGivesUp ()
	{
		// Giving up always counts as a loss for the player.
		_result.Result = BattleResult.ResultType.OpponentWon; 
		EndBattle (); 
	}


	public virtual void PlayerRestarts ()
	{
		// A restart is recorded as a tie rather than a loss before the battle ends.
		_result.Result = BattleResult.ResultType.Tie; 
		EndBattle (); 
	}


	/// <summary>
	/// Builds a multi-line snapshot, opponent first. Each side gets one header line with health and
	/// energy as current/max, then one indented line per table slot with its index, for example
	/// 'Player (health: 12/20, energy: 3/5)' followed by '    [0] EMPTY'.
	/// </summary>
	private string StateString ()
	{
		string tab = "    "; 
		string newline = "\n"; 

		StringBuilder builder = new StringBuilder ();

		// Opponent
		AddPlayerStatsToStateString ("Opponent", Opponent, builder, newline); 
		for (int i = 0; i < Opponent.Table.Length; ++i)
		{
			AddCardToStateString (i, Opponent.Table [i], builder, tab, newline);
		}
		// Player
		AddPlayerStatsToStateString ("Player", Player, builder, newline); 
		for (int i = 0; i < Player.Table.Length; ++i)
		{
			AddCardToStateString (i, Player.Table [i], builder, tab, newline);
		}

		return builder.ToString ();
	}


	private static void AddPlayerStatsToStateString (string name, BattlePlayer player, StringBuilder sb, string newline)
	{
		sb.Append (name ).Append (" ("); 
		sb.Append ("health: ").Append (player.CurrentHealth).Append("/").Append (player.MaxHealth).Append (", "); 
		sb.Append ("energy: ").Append (player.CurrentEnergy).Append("/").Append (player.MaxEnergy).Append (")"); 
		sb.Append (newline);
	}


	private static void AddCardToStateString (int i, BattleCard card, StringBuilder sb, string indent, string newline)
	{
		sb.Append (indent).Append ("[").Append (i).Append ("] "); 
		// Empty table slots are null and print as EMPTY instead of card stats.
		if (card == null)
		{
			sb.Append ("EMPTY"); 
		}
		else
		{
			sb.Append (card.Properties.BaseKey).Append (": ")
				.Append (card.CurrentHealth).Append ("/").Append (card.MaxHealth);
		}
		sb.Append (newline);
	}
}
}
