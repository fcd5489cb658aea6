/*
 * Lists the endurance battle deck after a win. Init disables both buttons and builds one presenter
 * per deck card, queuing those the controller reports as used. OnStartCardAnimation then marks the
 * queued cards used one by one. After that, continue is enabled, and revive is enabled only if a
 * video ad can play. A completed ad revives a random card through the controller and updates that
 * card's presenter.
 */
using System.Collections;
using System.Collections.Generic;
using MELROREN.Ads;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Model;
using MELROREN.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.EndOfBattle
{
	public class EnduranceUsedCardsScreenPresenter : MonoBehaviour
	{
		private const float AnimationDelay = 0.35f;

		[SerializeField] private EnduranceVictoryUsedCardPresenter cardPrefab;
		[SerializeField] private RectTransform cardParent;
		[SerializeField] private Button reviveButton;
		[SerializeField] private Button continueButton;

		private EnduranceController EnduranceController
		{
			get { return RootController.Instance.EnduranceController; }
		}

		private EndOfBattlePresenter _endOfBattlePresenter;
		private readonly List<EnduranceVictoryUsedCardPresenter> _cardPresenters = new List<EnduranceVictoryUsedCardPresenter>();
		/// <summary>
		/// This holds the presenters, in deck order, whose cards AnimateUsedCards marks as used.
		/// </summary>
		private readonly List<EnduranceVictoryUsedCardPresenter> _cardsToAnimate = new List<EnduranceVictoryUsedCardPresenter>();

		public void Init(EndOfBattlePresenter presenter)
		{
			_endOfBattlePresenter = presenter;
			gameObject.SetActive(true);
			reviveButton.interactable = false;
			continueButton.interactable = false;

			InitializeCards();
		}

		public void OnContinueClicked()
		{
			_endOfBattlePresenter.LeaveBattleScene();
		}

		public void OnStartCardAnimation()
		{
			StartCoroutine(AnimateUsedCards());
		}

		public void OnReviveClicked()
		{
			RootController.Instance.VideoAdController.PlayVideo(OnVideoWatched);
		}

		private IEnumerator AnimateUsedCards()
		{
			for (int i = 0, length = _cardsToAnimate.Count; i < length; i++)
			{
				_cardsToAnimate[i].SetUsed();
				// Each card waits AnimationDelay after being marked, so four used cards take 1.4
				// seconds before the buttons unlock.
				yield return new WaitForSeconds(AnimationDelay);
			}

			reviveButton.interactable = RootController.Instance.VideoAdController.CanPlayVideo;
			continueButton.interactable = true;
		}

		private void OnVideoWatched(bool completed)
		{
			if (completed)
			{
				// Revive is switched off after a completed ad, so it is offered once per screen.
				// An unfinished ad leaves the button unchanged.
				reviveButton.interactable = false;
				var revivedCard = EnduranceController.ReviveRandomCardFromDeck();
				if (revivedCard != null)
				{
					var cardPresenter = _cardPresenters.Find(p => p.Card == revivedCard);
					cardPresenter.Revive();
				}
			}
		}

		private void InitializeCards()
		{
			cardParent.DestroyChildren();
			_cardPresenters.Clear();

			var deck = EnduranceController.EnduranceBattleDeck;
			for (int i = 0, length = deck.Count; i < length; i++)
			{
				var card = deck[i];
				var p = Instantiate(cardPrefab);
				p.transform.SetParent(cardParent, false);
				p.SetCard(card);
				_cardPresenters.Add(p);

				if (EnduranceController.CardIsUsed(card))
				{
					_cardsToAnimate.Add(p);
				}
			}
		}
	}
}
