/*
 * Renders a friend's card request in the feed and lets the player donate one copy for a coin
 * reward. RefreshCellView fills the labels from the entry and starts a coroutine that updates the
 * time-left label about once a second. The countdown stops itself once the request expires or is
 * fully donated. A donation updates both the cached request entry and this cell's entry, and moves
 * the card and coins on the player. It then refreshes the visible cells through the adapter and
 * notifies the feed controller.
 */
using IXBERO.Localization;
using System;
using System.Collections;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using TData = GameSparks.FeedController.Entry;
using RawString = IXBERO.Localization.Localization.RawString;

namespace MELROREN.UI
{
	public class CardRequestCellView : FeedCellView<MELROREN.GameSparks.MELRORENFeedController.CardRequestEntry>
	{
		[SerializeField]
		private TextMeshProUGUI title;

		[SerializeField]
		private TextMeshProUGUI cardName;

		[SerializeField]
		private TextMeshProUGUI cardsReceived;

		[SerializeField]
		private TextMeshProUGUI donationReward;

		[SerializeField]
		private TextMeshProUGUI youHave;

		
		[SerializeField]
		private TextMeshProUGUI timeRemaining;
		[SerializeField]
		private ProgressBarImageFill progressBar;
		[SerializeField]
		private Button donateButton;

		[SerializeField]
		[Space(8)]
		private Transform cardAnchor;

		[SerializeField]
		private CardWithRarityPresenter cardPrefab;

		private CardWithRarityPresenter _cardPresenter;
		/// <summary>
		/// Handle to the running countdown, kept so it can be replaced or stopped; null while none
		/// runs.
		/// </summary>
		private Coroutine _updateTimeRoutine;
		private CardRequestProperties _requestProperties;
		private CardProperties _cardProperties;

		/// <summary>
		/// Only valid after RefreshCellView ran with data, because both property objects are
		/// created in that branch.
		/// </summary>
		private int Reward => _requestProperties.RewardForRarity(_cardProperties.Rarity);
		private Player Player => RootController.Instance.Player;
		private string UserId => RootController.Instance.GameSparksControllerForever.Authenticator.UserId;
		private MELRORENFeedController FeedController => RootController.Instance.GameSparksControllerForever.FeedController;
		private System.Collections.Generic.List<TData> RequestFeed => RootController.Instance.GameSparksControllerForever.FeedController.RequestCache;
		
		
		private void Awake()
		{
			_cardPresenter = Instantiate(cardPrefab);
			_cardPresenter.transform.SetParent(cardAnchor, false);
		}

		/// <summary>
		/// OnDisable stops the countdown, so it is restarted here when the cell becomes active
		/// again with an entry.
		/// </summary>
		private void OnEnable()
		{
			if (_data != null)
			{
				RestartUpdateTimerRoutine(_data.TimeCreatedUtc);
			}
		}

		private void OnDisable()
		{
			StopUpdateTimerRoutine();
		}

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			if (_data == null)
			{
				title.SetOriginalText(Localization.Key("ALDEFEN_ERROR"));
				cardName.SetOriginalText(Localization.Literal(string.Empty));
				cardsReceived.SetOriginalText(Localization.Literal(string.Empty));
				donationReward.SetOriginalText(Localization.Literal(string.Empty));
				youHave.SetOriginalText(Localization.Literal(string.Empty));

				_cardPresenter.gameObject.SetActive(false);
				StopUpdateTimerRoutine();
			}
			else
			{
				_cardProperties = new CardProperties(_data.CardName);
				_requestProperties = new CardRequestProperties();
				_cardPresenter.gameObject.SetActive(true);
				_cardPresenter.SetData(_cardProperties);
				title.SetOriginalText(Localization.Format(Localization.Key("cardrequest_title_other_player"), Localization.Literal(_data.DisplayName)));
				cardName.SetOriginalText(Localization.Colored(GlobalUIColors.GetRarityColor(_cardProperties.Rarity), Localization.Format(Localization.Literal("\"{0}\""), CalrofenLocalizations.GetCardName(_cardProperties))));
				// Donations are clamped to the needed amount for display, so 7 donated of 5 needed
				// reads as 5 of 5.
				cardsReceived.SetOriginalText(Localization.Format(Localization.Key("cards_received"), Localization.Format(Localization.Key("progress"), Localization.Integer((int)Mathf.Clamp(_data.AmountDonated, 0, _data.AmountNeeded)), Localization.Integer(_data.AmountNeeded))));
				progressBar.Progress = Mathf.Clamp01((float)_data.AmountDonated / (float)_data.AmountNeeded);
				donationReward.SetOriginalText(Localization.Format(Localization.Key("donation_reward"), Localization.Integer(Reward)));
				PlayerCard playerCard = Player.FoundCardCollection.Find((cs) => cs.Name == _data.CardName);
				var cardProgress = playerCard == null ? 0 : playerCard.Progress;
				// Shows progress minus one, floored at zero: progress 3 shows 2, and a card not in
				// the collection shows 0.
				youHave.SetOriginalText(Localization.Format(Localization.Key("you_have"), Localization.Integer((int)Mathf.Max(0, cardProgress - 1))));
				// Unity cannot start a coroutine on an inactive object, so the countdown starts
				// here only when active; otherwise OnEnable starts it later.
				if (gameObject.activeInHierarchy)
				{
					RestartUpdateTimerRoutine(_data.TimeCreatedUtc);
				}
				SetDonateButton();
				if (gameObject.activeInHierarchy)
				{
					RestartUpdateTimerRoutine(_data.TimeCreatedUtc);
				}
			}
		}

		private void SetDonateButton()
		{
			donateButton.interactable = FeedController.CanDonate(_data);
		}

		
		/// <summary>
		/// Eligibility is checked again at click time rather than trusted from the button state.
		/// </summary>
		public void OnDonateClicked()
		{
			if (FeedController.CanDonate(_data))
			{
				// The request cache can hold a separate object for the same entry id, so that
				// object is updated by id as well as through _data.
				TData requestItem = RequestFeed.Find(x => x.EntryId == _data.EntryId);
				if (requestItem != null)
				{
					var reqEntry = ((MELRORENFeedController.CardRequestEntry)requestItem);
					reqEntry.OnCardDonated(UserId);
				}
				
				_data.OnCardDonated(UserId); // make sure it is also done for pending requests
				Player.RemoveCard(_data.CardName, 1);
				// The coin amount comes from the card's rarity through CardRequestProperties.
				Player.AddCoins(Reward);
				_adapter.RefreshActiveCellViews();
				RootController.Instance.GameSparksControllerForever.FeedController.NotifyCardDonated(_data.EntryId, _data.CardName);
			}
			else
			{
				//Should not happen
				Debug.LogError("Can't donate, but the donate button was still pressed!");
			}
		}

		/// <summary>
		/// Uses the two largest units of time left: 1 day 3 h 20 min gives days 1 and hours 3, and
		/// 45 min 10 s gives minutes 45 and seconds 10. When time is up or donations reach the
		/// amount needed, it stops the countdown and re-evaluates the donate button. It then
		/// returns the expired text, which stays on the label.
		/// </summary>
		private RawString FormatRequestTime(DateTime requestEndTime)
		{
			TimeSpan dtFromNow = requestEndTime - DateTime.UtcNow;

			if (dtFromNow <= TimeSpan.Zero || _data.AmountDonated >= _data.AmountNeeded)
			{
				StopUpdateTimerRoutine();
				SetDonateButton();
				return Localization.Key("expired");
			}

			RawString format = Localization.Key("ends_in_days_hours_OR_hours_minutes_OR_minutes_seconds");
			RawString d1 = null;
			RawString d2 = null;

			if (dtFromNow.Days > 0)
			{
				d1 = Localization.Format(Localization.PluralKey("days", dtFromNow.Days), Localization.Integer(dtFromNow.Days));
				d2 = Localization.Format(Localization.PluralKey("hours", dtFromNow.Hours), Localization.Integer(dtFromNow.Hours));
			}
			else if (dtFromNow.Hours > 0)
			{
				d1 = Localization.Format(Localization.PluralKey("hours", dtFromNow.Hours), Localization.Integer(dtFromNow.Hours));
				d2 = Localization.Format(Localization.PluralKey("minutes", dtFromNow.Minutes), Localization.Integer(dtFromNow.Minutes));
			}
			else
			{
				d1 = Localization.Format(Localization.PluralKey("minutes", dtFromNow.Minutes), Localization.Integer(dtFromNow.Minutes));
				d2 = Localization.Format(Localization.PluralKey("seconds", dtFromNow.Seconds), Localization.Integer(dtFromNow.Seconds));
			}

			return Localization.Format(format, d1, d2);
		}

		/// <summary>
		/// The end time is creation plus the request's time to live. The inner loop polls real UTC
		/// time every frame until about one second has passed, so updates do not depend on
		/// Time.timeScale.
		/// </summary>
		private IEnumerator CoUpdateTimer(DateTime timeCreated)
		{
			DateTime endTime = timeCreated + _requestProperties.TimeToLive;

			while (true)
			{
				timeRemaining.SetOriginalText(FormatRequestTime(endTime));

				DateTime lastUpdateTime = DateTime.UtcNow;
				while ((DateTime.UtcNow - lastUpdateTime).TotalSeconds < 1)
				{
					yield return null;
				}
			}
		}
		/// <summary>
		/// Stops any earlier countdown first, so only one coroutine writes the label at a time.
		/// </summary>
		private void RestartUpdateTimerRoutine(DateTime timeCreated)
		{
			if (_updateTimeRoutine != null)
			{
				StopCoroutine(_updateTimeRoutine);
			}
			_updateTimeRoutine = StartCoroutine(CoUpdateTimer(timeCreated));
		}

		private void StopUpdateTimerRoutine()
		{
			if (_updateTimeRoutine != null)
			{
				StopCoroutine(_updateTimeRoutine);
				_updateTimeRoutine = null;
			}
		}
	}
}
