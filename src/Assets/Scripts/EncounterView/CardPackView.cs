/*
 * Queues the card packs announced by the pack controller's opened and bought events and plays them
 * one at a time in a single coroutine. Navigation switches to this view for the first pack and
 * back to the earlier most visible view once the queue empties. The click and continue handlers
 * only set flags, which the coroutine polls through WaitUntil.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Localization;
using IXBERO.UI;
using MELROREN.CardPacks;
using MELROREN.Controller;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	/// <summary>
	/// Shows each card pack that is opened (a slot, a free or won pack) or bought: the pack enters, each click draws its
	/// next card (a click while a card enters skips its entrance), the card's progress fills; after the last card the
	/// summary lists them all and continue returns to the view the pack was opened from. Packs opened meanwhile wait
	/// their turn.
	/// </summary>
	public class CardPackView : ViewController
	{
		[SerializeField]
		private PackPresenter packPresenter;
		[SerializeField]
		private PackCardPresenter cardPrefab;
		[SerializeField]
		private Transform cardRoot;
		[SerializeField]
		private CardRaysPresenter rays;
		[SerializeField]
		private PackViewProgressBarAnimator progressBar;
		[SerializeField]
		private PackSummaryPresenter summary;
		[SerializeField]
		private TextMeshProUGUI packNameText;
		[SerializeField]
		private TextMeshProUGUI cardsLeftText;

		private readonly Queue<CardPack> _packs = new Queue<CardPack>();
		private ViewType _returnView;
		/// <summary>
		/// Prevents a second CoShowPacks from starting. It is cleared only after the queue empties,
		/// so a pack queued during the last pack's summary is still shown by the running loop.
		/// </summary>
		private bool _isShowingPacks;
		private bool _clicked;
		private bool _continued;

		public override ViewType Type { get { return ViewType.CardPack; } }

		protected override void Awake()
		{
			base.Awake();
			// Subscribed in Awake and removed in OnDestroy, so packs are caught only while this
			// object exists and has woken.
			RootController.Instance.CardPackController.CardPackOpenedEvent += OnCardPackOpened;
			RootController.Instance.CardPackController.CardPackBoughtEvent += OnCardPackBought;
		}

		protected override void OnDestroy()
		{
			RootController.Instance.CardPackController.CardPackOpenedEvent -= OnCardPackOpened;
			RootController.Instance.CardPackController.CardPackBoughtEvent -= OnCardPackBought;
			base.OnDestroy();
		}

		public void OnScreenClicked()
		{
			_clicked = true;
		}

		public void OnContinueClicked()
		{
			_continued = true;
		}

		private void OnCardPackOpened(int slot, CardPack openedPack)
		{
			ShowPack(openedPack);
		}

		private void OnCardPackBought(CardPack boughtPack)
		{
			ShowPack(boughtPack);
		}

		private void ShowPack(CardPack pack)
		{
			_packs.Enqueue(pack);
			if (_isShowingPacks)
			{
				return;
			}

			_isShowingPacks = true;
			var navigation = UIBehaviourSingleton<NavigationController>.Instance;
			// Captured once, before this view is shown, so later packs in the same run do not
			// overwrite it with CardPack.
			_returnView = navigation.MostVisibleView.Type;
			navigation.Show(ViewType.CardPack);
			StartCoroutine(CoShowPacks());
		}

		private IEnumerator CoShowPacks()
		{
			while (_packs.Count > 0)
			{
				yield return CoShowPack(_packs.Dequeue());
			}

			_isShowingPacks = false;
			UIBehaviourSingleton<NavigationController>.Instance.Show(_returnView);
		}

		private IEnumerator CoShowPack(CardPack pack)
		{
			packNameText.SetOriginalText(CalrofenLocalizations.GetCardPackName(pack.Properties.PackType));
			packPresenter.gameObject.SetActive(true);
			packPresenter.SetPack(pack);
			yield return packPresenter.CoEnter();

			PackCardPresenter card = null;
			for (int i = 0; i < pack.Effects.Length; i++)
			{
				// On the first pass card is null, so the first click draws the first card. Each
				// later click first sends the previous card away.
				yield return CoWaitForClick(card);
				if (card != null)
				{
					LeaveCard(card);
				}

				// With 5 effects, the first draw (i = 0) shows 4 and the last shows 0.
				cardsLeftText.SetOriginalText(Localization.Integer(pack.Effects.Length - i - 1));
				packPresenter.OnClicked();
				card = Instantiate(cardPrefab);
				card.transform.SetParent(cardRoot, false);
				card.SetData(pack.Effects[i]);
				rays.SetEffect(pack.Effects[i]);
				rays.FadeIn();
				SetProgress(pack.Effects[i]);
			}

			// The last card still needs its own click to leave before the pack leaves.
			yield return CoWaitForClick(card);
			LeaveCard(card);
			yield return packPresenter.CoLeave();

			// Reset before the summary appears, so an earlier continue click cannot skip it.
			_continued = false;
			summary.ShowSummary(new List<CardPackEffect>(pack.Effects));
			yield return new WaitUntil(() => _continued);
			summary.HideSummary();
		}

		/// <summary>
		/// Waits for a click; a click while the card enters skips its entrance and the wait goes on.
		/// </summary>
		private IEnumerator CoWaitForClick(PackCardPresenter card)
		{
			// Cleared before waiting, so a click made earlier does not count.
			_clicked = false;
			yield return new WaitUntil(() => _clicked);
			// Each click during the entrance skips it and waits again, so the card needs one more
			// click after it has fully entered.
			while (card != null && card.IsInEnteringState)
			{
				card.SkipEnterAnimation();
				_clicked = false;
				yield return new WaitUntil(() => _clicked);
			}
		}

		private void LeaveCard(PackCardPresenter card)
		{
			rays.FadeOut();
			StartCoroutine(card.CoLeaveAndDestroy(false));
		}

		private void SetProgress(CardPackEffect effect)
		{
			var cardEffect = effect as CardEffect;
			progressBar.gameObject.SetActive(cardEffect != null);
			if (cardEffect == null)
			{
				return;
			}

			var card = RootController.Instance.Player.GetCardByName(cardEffect.Name);
			int progress = (int)card.Progress;
			// The bar fills from progress minus amount, floored at zero, up to progress. For
			// example, progress 7 with amount 3 fills from 4 to 7, and amount 10 fills from 0 to
			// 7.
			progressBar.SetProgress(Mathf.Max(0, progress - effect.Amount), progress, card.RequiredProgressForNextLevel, !card.ReachedMaxLevel);
		}
	}
}
