using IXBERO.AlertSystem;
using MELROREN.Model;
using MELROREN.UI;
using MELROREN.UI.WorldMap;
using UnityEngine;

namespace MELROREN.Controller
{
	/// <summary>
	/// Directs the world map: a click on an unlocked territory focuses the map on it, shows its cards and opens the
	/// CheckpointAlert for its current checkpoint, whose previous and next buttons move to the territories beside it.
	/// When the alert is closed, the map goes back to the overview of all territories.
	/// </summary>
	public class MapViewDirector : MonoBehaviour
	{
		[SerializeField]
		private MapPresenter mapPresenter;
		[SerializeField]
		private CardsInTerritoryPresenter cardsInTerritoryPresenter;

		private int _territoryIndex = -1;

		public void OnTerritoryClicked(TerritoryPresenter territory)
		{
			if(territory.TerritoryData.IsUnlocked)
			{
				FocusOnTerritory(territory.Index);
			}
		}

		public void OnShowAllCardsClicked()
		{
			int territoryNumber = _territoryIndex + 1;
			AlertController.Instance.Show<CardsInBattlegroundAlert>(alert => alert.SetData(territoryNumber));
		}

		private void FocusOnTerritory(int territoryIndex)
		{
			mapPresenter.FocusOnTerritory(territoryIndex, _territoryIndex);
			cardsInTerritoryPresenter.SetTerritory(territoryIndex, mapPresenter.TerritoryTransitionDuration);
			_territoryIndex = territoryIndex;

			TerritoryData territory = RootController.Instance.CampaignController.GetTerritory(territoryIndex);
			CheckpointData checkpoint = territory.GetCheckpoint(territory.CurrentCheckpoint);
			BattlePlayer opponent = BattlePlayer.CreateOpponentForCheckpoint(checkpoint);
			var territoryName = CalrofenLocalizations.GetBattlegroundName(territory.Number);

			AlertController alerts = AlertController.Instance;
			if(alerts.IsAlertShowing<CheckpointAlert>())
			{
				((CheckpointAlert)alerts.GetAlert<CheckpointAlert>()).SetData(checkpoint, opponent, territoryName);
			}
			else
			{
				alerts.Show<CheckpointAlert>(alert =>
				{
					alert.SetData(checkpoint, opponent, territoryName);
					alert.PreviousClickedEvent += OnPreviousClicked;
					alert.NextClickedEvent += OnNextClicked;
					alert.AddOnHiddenEvent(OnCheckpointAlertHidden);
				});
			}

			RootController.Instance.TutorialController.StartTerritoryTutorial(territoryIndex);
		}

		private void OnPreviousClicked()
		{
			FocusOnTerritory(_territoryIndex - 1);
		}

		private void OnNextClicked()
		{
			FocusOnTerritory(_territoryIndex + 1);
		}

		private void OnCheckpointAlertHidden(Alert alert)
		{
			var checkpointAlert = (CheckpointAlert)alert;
			checkpointAlert.PreviousClickedEvent -= OnPreviousClicked;
			checkpointAlert.NextClickedEvent -= OnNextClicked;

			mapPresenter.EnableOverviewMode(_territoryIndex);
			cardsInTerritoryPresenter.SetTerritory(0, mapPresenter.TerritoryTransitionDuration);
			_territoryIndex = -1;
		}
	}
}
