using System;
using System.Collections.Generic;
using GameSparks;
using IXBERO.AlertSystem;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	/// <summary>
	/// The feed of the player and their friends: fetched when shown and listed through the adapter. The player's own requests
	/// that were donated to are claimed and their cards given; the request button asks for a card.
	/// </summary>
	public class FeedListView : TabSystem.TabContentView
	{
		[SerializeField]
		private FeedAdapter feedAdapter;

		[SerializeField]
		private Button requestButton;

		private MELRORENFeedController FeedController => RootController.Instance.GameSparksControllerForever.FeedController;

		private void OnEnable()
		{
			FeedController.FeedChangedEvent += OnFeedChanged;
			FeedController.FetchFeed(OnFeedFetched);
		}

		private void OnDisable()
		{
			FeedController.FeedChangedEvent -= OnFeedChanged;
		}

		public void OnRequestClicked()
		{
			var requestProperties = new CardRequestProperties();
			AlertController.Instance.Show<CardRequestAlert>(alert =>
			{
				alert.SetData(RootController.Instance.Player.FoundCardCollection.FindAll(card => requestProperties.MaxRequestForRarity(card.Rarity) > 0));
				alert.OnRequestSent -= OnFeedChanged;
				alert.OnRequestSent += OnFeedChanged;
			});
		}

		private void OnFeedChanged()
		{
			feedAdapter.NotifyFeedChanged();
			requestButton.interactable = CanRequest();
		}

		// One request at a time, the next no sooner than the minimum time after the last.
		private bool CanRequest()
		{
			if (!RootController.Instance.GameSparksControllerForever.Authenticator.IsLoggedIn || FeedController.PendingRequestResponse)
			{
				return false;
			}

			string userId = RootController.Instance.GameSparksControllerForever.Authenticator.UserId;
			TimeSpan minTimeBetweenRequests = new CardRequestProperties().MinTimeBetweenRequests;
			return !FeedController.FriendsFeedCache.Exists(entry => entry is MELRORENFeedController.CardRequestEntry && entry.UserId == userId
				&& DateTime.UtcNow - entry.TimeCreatedUtc < minTimeBetweenRequests);
		}

		private void OnFeedFetched(GameSparksControllerBase.Result result)
		{
			List<string> requestIds = result.Success ? FeedController.GetUnclaimedRequests() : new List<string>();
			if (requestIds.Count == 0)
			{
				return;
			}

			FeedController.NotifyCardRequestsClaimed(requestIds, claimResult =>
			{
				if (!claimResult.Success)
				{
					return;
				}

				foreach (string requestId in requestIds)
				{
					var request = (MELRORENFeedController.CardRequestEntry)FeedController.RequestCache.Find(entry => entry.EntryId == requestId);
					RootController.Instance.Player.AddCard(request.CardName, CardFoundSource.Undefined, request.AmountDonated);
					AlertController.Instance.ShowAfterOthers<CardRequestFulfilledAlert>(alert => alert.SetData(request));
				}
			});
		}
	}
}
