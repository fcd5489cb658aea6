/*
 * Shows an even endurance tier's card-pack reward and lets the player reroll it for diamonds. Init
 * slides in the profile bar, sets the reroll button from the diamond count and builds one
 * presenter per card effect in the controller's pack. A reroll fetches a new pack from the
 * controller. A coroutine then hides the current cards, swaps in the new ones and shows them again
 * before re-enabling the button. Continuing collects the reward before the base opens the
 * used-cards screen.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Localization;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using MELROREN.Track;
using MELROREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.EndOfBattle
{
	public class EnduranceVictoryScreenEvenPresenter : EnduranceVictoryScreenBasePresenter
	{
		private const string RevealTrigger = "Reveal";
		private const string HideTrigger = "Hide";
		private const string ShowTrigger = "Show";
		
		/// <summary>
		/// These are the seconds the reroll coroutine waits after each trigger phase before
		/// starting the next.
		/// </summary>
		private const float RevealTime = 0.25f;
		private const float HideTime = 0.5f;
		private const float ShowTime = 0.5f;

		[SerializeField] private Button rerollButton;
		[SerializeField] private TextMeshProUGUI rerollCostText;

		[SerializeField, Header("Card data")] private EnduranceVictoryRewardCardPresenter cardPresenterPrefab;
		[SerializeField] private Transform cardPresenterParent;

		private readonly List<EnduranceVictoryRewardCardPresenter> _cardPresenters = new List<EnduranceVictoryRewardCardPresenter>();
		private readonly EnduranceModeProperties _properties = new EnduranceModeProperties();

		private Controller.EnduranceController EnduranceController
		{
			get { return Controller.RootController.Instance.EnduranceController; }
		}

		private Model.Player Player
		{
			get { return Controller.RootController.Instance.Player; }
		}

		public override void Init(EndOfBattlePresenter presenter)
		{
			base.Init(presenter);

			IXBERO.UI.UIBehaviourSingleton<ProfileBarPresenter>.Instance.SlideIn();

			SetRerollButton();

			ShowCardPackRewardContent(EnduranceController.EvenPackReward);
		}
		

		public void OnRerollClicked()
		{
			if (Player.Diamonds >= _properties.RerollCostDiamonds)
			{
				Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.EnduranceRewardRerolled).FormatAction(EnduranceController.CurrentDifficulty, EnduranceController.CurrentTierNumber));
				EnduranceController.RerollReward();
				StartCoroutine(ShowRerolledCardPackRewardContent(EnduranceController.EvenPackReward));
			}
		}

		public void OnReveal()
		{
			for (var i = 0; i < _cardPresenters.Count; i++)
			{
				_cardPresenters[i].SetTrigger(RevealTrigger);
			}
		}
		
		public void OnSkipClicked()
		{
			animator.SetBool(SkipTrigger, true);
		}

		
			public override void OnContinueButtonClicked()
			{
				// The reward is collected before the base hides this screen.
				EnduranceController.CollectEvenPackReward();
				base.OnContinueButtonClicked();
			}


		private void SetRerollButton()
		{
			var cost = _properties.RerollCostDiamonds;
			rerollCostText.SetOriginalText(IXBERO.Localization.Localization.Integer(cost));
			// This is recomputed after every reroll, so the button stays disabled once diamonds
			// drop below the cost.
			rerollButton.interactable = Player.Diamonds >= cost;
		}

		private IEnumerator ShowRerolledCardPackRewardContent(CardPack pack)
		{
			// Equal counts reuse every presenter, and more effects add presenters for the extras.
			// Fewer effects are only logged: the surplus presenters are hidden and never shown
			// again.
			var currentCount = _cardPresenters.Count;
			var newCount = pack.Effects.Length;
			var hasMoreCards = newCount > currentCount;

			// The button stays off during the whole swap, so no second reroll can start
			// mid-coroutine.
			rerollButton.interactable = false;

			if (newCount < currentCount)
			{
				Debug.LogErrorFormat("[Endurance] A pack with fewer rewards was rerolled into ({0} vs {1}, new type: {2}", newCount, currentCount, pack.Properties.PackType);
			}

			// Set the current shown effects to new effects so we can hide them
			for (int i = 0; i < newCount; i++)
			{
				var effect = pack.Effects[i];

				// Existing presenters receive their new card first, so they change while hidden.
				// For example, with 3 shown and 5 new, presenters 0-2 get effects 0-2 here, and
				// presenters for 3-4 are created after the hide wait.
				if (_cardPresenters.Count > i && effect.Type == EffectTypes.Card)
				{
					_cardPresenters[i].SetCardToShowOnHidden((CardEffect)effect);
				}
			}

			// Hide all currently shown card presenters.
			for (int i = 0; i < currentCount; i++)
			{
				_cardPresenters[i].SetTrigger(HideTrigger);
			}
			
			// Wait until they are all hidden
			yield return new WaitForSeconds(HideTime);

			// Instantiate & reveal the new cards.
			for (int i = currentCount; i < newCount; i++)
			{
				var presenter = InstantiatePresenter(pack.Effects[i]);
				if (presenter != null)
				{
					// Since presenter can be null here if the type is not Card, there would throw a null reference, so skip this step.
					presenter.SetTrigger(RevealTrigger);
				}
			}

			// The extra wait applies only when presenters were added, letting their reveal play
			// before the show pass.
			if (hasMoreCards)
			{
				yield return new WaitForSeconds(RevealTime);
			}

			// Show the cards that are currently hidden
			for (int i = 0; i < newCount; i++)
			{
				var effect = pack.Effects[i];

				if (_cardPresenters.Count > i && effect.Type == EffectTypes.Card)
				{
					// Clearing a still-pending Hide trigger keeps it from firing after Show.
					_cardPresenters[i].ResetTrigger(HideTrigger);
					_cardPresenters[i].SetTrigger(ShowTrigger);
				}
			}

			yield return new WaitForSeconds(ShowTime);

			SetRerollButton();
		}

		private void ShowCardPackRewardContent(CardPack pack)
		{
			// Rebuilding from an empty parent and list keeps presenter i paired with effect i
			// while every effect is a card.
			cardPresenterParent.DestroyChildren();
			_cardPresenters.Clear();

			for (int i = 0, length = pack.Effects.Length; i < length; i++)
			{
				var presenter = InstantiatePresenter(pack.Effects[i]);
				if (presenter != null)
				{
					presenter.SetTrigger(ShowTrigger);
				}
			}
		}

		private EnduranceVictoryRewardCardPresenter InstantiatePresenter(CardPackEffect effect)
		{
			// Only card effects get a presenter. Other types are logged and return null, so
			// callers skip the trigger and the list ends up shorter than the pack.
			if (effect.Type == EffectTypes.Card)
			{
				var p = Instantiate(cardPresenterPrefab);
				p.transform.SetParent(cardPresenterParent, false);
				p.SetData((CardEffect)effect);
				_cardPresenters.Add(p);
				return p;
			}
			else
			{
				Debug.LogErrorFormat("A CardPackEffect of type {0} was encountered in the EnduranceVictoryScreenEvenPresenter! This should not happen!", effect.Type);
				return null;
			}
		}
	}
}
