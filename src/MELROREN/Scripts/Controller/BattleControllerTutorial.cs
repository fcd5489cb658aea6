using MELROREN.CardPacks;
using MELROREN.Tutorial;

namespace MELROREN.Controller
{
	/// <summary>
	/// The controller of a scripted tutorial battle: the tutorial deals the cards and makes the opponent play; the battle
	/// has no time limit. Won or lost, the player is given the first tutorial card pack.
	/// </summary>
	public class BattleControllerTutorial : BattleControllerBase
	{
		public BattleTutorialBase Tutorial { get; private set; }

		public bool PlayerWon
		{
			get { return _result.PlayerWon; }
		}

		public void SetupBattle(BattleTutorialBase tutorial)
		{
			Tutorial = tutorial;
			SetupBattleWithPlayers(tutorial.CreateTutorialPlayer(), tutorial.CreateTutorialOpponent());
		}

		/// <summary>
		/// The hands stay empty until the tutorial's script deals the cards.
		/// </summary>
		public override void DrawInitialCards()
		{
		}

		/// <summary>
		/// Draws a card into the player's hand; a revealed card is shown coming from the stack, the others appear in place.
		/// </summary>
		public void DrawPlayerCard(int handIndex, bool revealCard)
		{
			if (revealCard)
				Player.DrawCardIfPossible(handIndex, ShowPlayerDrawsCard, ShowPlayerMovesHandCard);
			else
				Player.DrawCardIfPossible(handIndex, (index, card) => ShowPlayerMovesHandCard(index, index, card), ShowPlayerMovesHandCard);
		}

		public void FillOpponentHand()
		{
			Opponent.DrawCardsUnsorted(NotifyOpponentDrewCard);
		}

		protected override void FillBattleResult()
		{
			_result.RewardType = CardPackType.Tutorial1;
		}

		protected override void ApplyBattleResults()
		{
			_result.DidHaveUnusedSlot = RootController.Instance.CardPackController.AddCardPackPromise(_result.RewardType, 1);
			RootController.Instance.SaveAll();
		}
	}
}
