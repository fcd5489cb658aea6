using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using MELROREN.Utilities;

namespace GameSparks
{
	/// <summary>
	/// The feed of the player and their friends and the player's own open card requests, fetched from the server; the game
	/// makes its entries from their types.
	/// </summary>
	public abstract class FeedController : GameSparksControllerBase
	{
		private const string DataJsonKey = "data";
		private const string TypeJsonKey = "Type";

		/// <summary>
		/// Set by Delete; a response arriving after it leaves the caches and FeedChangedEvent
		/// alone, but the callback still fires.
		/// </summary>
		private bool _destroyed;

		public event Action FeedChangedEvent;

		protected FeedController(GameSparksAuthenticator authenticator)
		{
			Authenticator = authenticator;
			FriendsFeedCache = new List<Entry>();
			RequestCache = new List<Entry>();
		}

		protected GameSparksAuthenticator Authenticator { get; private set; }

		public List<Entry> FriendsFeedCache { get; private set; }

		public List<Entry> RequestCache { get; private set; }

		public void Delete()
		{
			_destroyed = true;
		}

		/// <summary>
		/// Fetches the friends' feed and the player's open card requests into the caches and tells the listeners.
		/// </summary>
		public void FetchFeed(Action<Result> callback)
		{
			if (!Authenticator.IsLoggedIn)
			{
				callback.Fire(new Result(GSError.NotLoggedIn));
				return;
			}

			Authenticator.TryAuthenticated(() =>
			{
				new LogEventRequest_GetFriendsFeed()
					.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
					.Send(feedResponse =>
					{
						Result result = FormulateResult(feedResponse);
						// On a failed feed request, or after Delete, the card requests are never
						// asked for.
						if (_destroyed || !result.Success)
						{
							LogErrors(feedResponse);
							callback.Fire(result);
							return;
						}

						// Both caches are filled only after both requests succeed, so they are
						// replaced together from one fetch or left as they were.
						new LogEventRequest_GetCardRequests()
							.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
							.Send(requestsResponse =>
							{
								// From here on the callback reports the card requests' result, not
								// the feed's.
								result = FormulateResult(requestsResponse);
								LogErrors(requestsResponse);
								if (!_destroyed && result.Success)
								{
									Fill(FriendsFeedCache, feedResponse);
									Fill(RequestCache, requestsResponse);
									FeedChangedEvent.Fire();
								}
								callback.Fire(result);
							});
					});
			});
		}

		private void Fill(List<Entry> cache, LogEventResponse response)
		{
			// Cleared first, so a response without ScriptData or without a "data" list leaves the
			// cache empty.
			cache.Clear();
			List<GSData> entries = response.ScriptData == null ? null : response.ScriptData.GetGSDataList(DataJsonKey);
			if (entries == null)
			{
				return;
			}

			foreach (GSData data in entries)
			{
				// A missing Type is passed as an empty string, and an entry for which null comes
				// back is left out.
				Entry entry = CreateEntryFromType(data.GetString(TypeJsonKey) ?? string.Empty, data);
				if (entry != null)
				{
					cache.Add(entry);
				}
			}
		}

		/// <summary>
		/// Returning null skips the entry.
		/// </summary>
		protected abstract Entry CreateEntryFromType(string entryType, GSData scriptData);

		/// <summary>
		/// An entry of the feed: who made it and when; its type's own data is in <see cref="EntryData"/>.
		/// </summary>
		public class Entry
		{
			public Entry(GSData scriptData)
			{
				EntryData = scriptData.GetGSData("EntryData");
				EntryId = scriptData.GetString("EntryId");
				UserId = scriptData.GetString("UserId");
				DisplayName = scriptData.GetString("DisplayName");
				long? timeCreated = scriptData.GetLong("TimeCreatedUtc");

				// UserId and DisplayName may be null, but an entry without EntryData, EntryId or a
				// creation time throws.
				if (EntryData == null || string.IsNullOrEmpty(EntryId) || !timeCreated.HasValue)
				{
					throw new InvalidJsonException(scriptData.JSON, string.Format("Can't parse the JSON to a class of type {0}.", GetType().Name));
				}

				// The server sends milliseconds after Epoch; for example, 1500 is one and a half
				// seconds after it.
				TimeCreatedUtc = Epoch.AddMilliseconds(timeCreated.Value);
			}

			public GSData EntryData { get; private set; }
			public string EntryId { get; private set; }
			public string UserId { get; private set; }
			public string DisplayName { get; private set; }
			public DateTime TimeCreatedUtc { get; private set; }
		}

		/// <summary>
		/// Thrown for an entry this version of the game cannot show (e.g. of a card it does not know).
		/// </summary>
		public class UnsupportedEntryException : Exception
		{
		}
	}
}
