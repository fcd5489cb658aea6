/*
 * Builds typed client requests for custom server events. Each class passes a base request type,
 * "LogEventRequest" or "LogChallengeEventRequest", to GSTypedRequest and writes a fixed "eventKey"
 * into the inherited request data in its constructor, so the event is chosen by construction
 * alone. Its Set_ methods each add one named attribute and return the same instance, so a caller
 * builds a request by chaining setters. BuildResponse turns the raw reply into a LogEventResponse
 * or LogChallengeEventResponse. The challenge variants also let the caller add a
 * "challengeInstanceId".
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
		/// <summary>
		/// Plain event request for the "AddFriend" key, answered with a LogEventResponse.
		/// </summary>
		public class LogEventRequest_AddFriend : GSTypedRequest<LogEventRequest_AddFriend, LogEventResponse>
		{
			public LogEventRequest_AddFriend() : 
					base("LogEventRequest")
			{
				// The event key is written before any setter can run, so every instance of this
				// class targets the same event whatever attributes follow.
				request.AddString("eventKey", "AddFriend");
			}
			/// <summary>
			/// Override through which the typed base builds its response: the reply object is cast
			/// to GSData and wrapped in a LogEventResponse, matching the second type argument given
			/// to GSTypedRequest.
			/// </summary>
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			/// <summary>
			/// Stores the string under "FriendCode" and returns this, so a call reads new
			/// LogEventRequest_AddFriend().Set_FriendCode(code).
			/// </summary>
			public LogEventRequest_AddFriend Set_FriendCode(string value)
			{
				request.AddString("FriendCode", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "AddFriend": same attribute, but built on
		/// "LogChallengeEventRequest" and answered with a LogChallengeEventResponse.
		/// </summary>
		public class LogChallengeEventRequest_AddFriend : GSTypedRequest<LogChallengeEventRequest_AddFriend, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_AddFriend() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "AddFriend");
			}
			/// <summary>
			/// The reply is wrapped as a LogChallengeEventResponse, the response type named in this
			/// class's GSTypedRequest base.
			/// </summary>
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			/// <summary>
			/// Adds the "challengeInstanceId" string naming which challenge the event is logged
			/// against; only the LogChallengeEventRequest classes offer this setter.
			/// </summary>
			public LogChallengeEventRequest_AddFriend SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_AddFriend Set_FriendCode(string value)
			{
				request.AddString("FriendCode", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Reports a campaign battle win through three attributes: the numeric "battleground" and
		/// "arena" and a nested "deck" object.
		/// </summary>
		public class LogEventRequest_CampaignBattleWon : GSTypedRequest<LogEventRequest_CampaignBattleWon, LogEventResponse>
		{
			public LogEventRequest_CampaignBattleWon() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CampaignBattleWon");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			/// <summary>
			/// Numeric attributes take a long and go through AddNumber, strings use AddString and
			/// nested data uses AddObject; the method chosen decides how the value is stored in the
			/// request data.
			/// </summary>
			public LogEventRequest_CampaignBattleWon Set_battleground(long value)
			{
				request.AddNumber("battleground", value);
				return this;
			}
			
			public LogEventRequest_CampaignBattleWon Set_arena(long value)
			{
				request.AddNumber("arena", value);
				return this;
			}
			
			/// <summary>
			/// The deck is passed as a whole GSData object and nested under "deck" rather than
			/// flattened into separate attributes.
			/// </summary>
			public LogEventRequest_CampaignBattleWon Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped twin of the battle-won request, with the same three attributes plus the
		/// challenge instance id.
		/// </summary>
		public class LogChallengeEventRequest_CampaignBattleWon : GSTypedRequest<LogChallengeEventRequest_CampaignBattleWon, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CampaignBattleWon() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CampaignBattleWon");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CampaignBattleWon SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleWon Set_battleground(long value)
			{
				request.AddNumber("battleground", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleWon Set_arena(long value)
			{
				request.AddNumber("arena", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleWon Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Takes the won battles as a GSData object under "BattlesWon" rather than a single
		/// battleground and arena pair, alongside the same nested "deck".
		/// </summary>
		public class LogEventRequest_CampaignBattlesWon : GSTypedRequest<LogEventRequest_CampaignBattlesWon, LogEventResponse>
		{
			public LogEventRequest_CampaignBattlesWon() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CampaignBattlesWon");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			/// <summary>
			/// BattlesWon is an object, so its inner layout is whatever GSData the caller builds;
			/// nothing here checks it.
			/// </summary>
			public LogEventRequest_CampaignBattlesWon Set_BattlesWon(GSData value)
			{
				request.AddObject("BattlesWon", value);
				return this;
			}
			
			public LogEventRequest_CampaignBattlesWon Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CampaignBattlesWon", carrying "BattlesWon", "deck" and the
		/// challenge instance id.
		/// </summary>
		public class LogChallengeEventRequest_CampaignBattlesWon : GSTypedRequest<LogChallengeEventRequest_CampaignBattlesWon, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CampaignBattlesWon() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CampaignBattlesWon");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CampaignBattlesWon SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattlesWon Set_BattlesWon(GSData value)
			{
				request.AddObject("BattlesWon", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattlesWon Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Reports campaign progress with "HighestBattleground" and "HighestArena" as numbers.
		/// </summary>
		public class LogEventRequest_CampaignProgressChanged : GSTypedRequest<LogEventRequest_CampaignProgressChanged, LogEventResponse>
		{
			public LogEventRequest_CampaignProgressChanged() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CampaignProgressChanged");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			public LogEventRequest_CampaignProgressChanged Set_HighestBattleground(long value)
			{
				request.AddNumber("HighestBattleground", value);
				return this;
			}
			
			public LogEventRequest_CampaignProgressChanged Set_HighestArena(long value)
			{
				request.AddNumber("HighestArena", value);
				return this;
			}
			
			/// <summary>
			/// Unlike the battle events, the deck here goes under the capitalised key "Deck" as a
			/// string, not under "deck" as a GSData object; the two are distinct keys with
			/// different value types.
			/// </summary>
			public LogEventRequest_CampaignProgressChanged Set_Deck(string value)
			{
				request.AddString("Deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CampaignProgressChanged", with the same capitalised keys and
		/// the string "Deck".
		/// </summary>
		public class LogChallengeEventRequest_CampaignProgressChanged : GSTypedRequest<LogChallengeEventRequest_CampaignProgressChanged, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CampaignProgressChanged() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CampaignProgressChanged");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CampaignProgressChanged SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignProgressChanged Set_HighestBattleground(long value)
			{
				request.AddNumber("HighestBattleground", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignProgressChanged Set_HighestArena(long value)
			{
				request.AddNumber("HighestArena", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignProgressChanged Set_Deck(string value)
			{
				request.AddString("Deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Same three attributes as the battle-won request, "battleground", "arena" and a nested
		/// "deck", but logged under the "CampaignBattleLost" key.
		/// </summary>
		public class LogEventRequest_CampaignBattleLost : GSTypedRequest<LogEventRequest_CampaignBattleLost, LogEventResponse>
		{
			public LogEventRequest_CampaignBattleLost() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CampaignBattleLost");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			public LogEventRequest_CampaignBattleLost Set_battleground(long value)
			{
				request.AddNumber("battleground", value);
				return this;
			}
			
			public LogEventRequest_CampaignBattleLost Set_arena(long value)
			{
				request.AddNumber("arena", value);
				return this;
			}
			
			public LogEventRequest_CampaignBattleLost Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CampaignBattleLost", answered with a
		/// LogChallengeEventResponse.
		/// </summary>
		public class LogChallengeEventRequest_CampaignBattleLost : GSTypedRequest<LogChallengeEventRequest_CampaignBattleLost, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CampaignBattleLost() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CampaignBattleLost");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CampaignBattleLost SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleLost Set_battleground(long value)
			{
				request.AddNumber("battleground", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleLost Set_arena(long value)
			{
				request.AddNumber("arena", value);
				return this;
			}
			
			public LogChallengeEventRequest_CampaignBattleLost Set_deck(GSData value)
			{
				request.AddObject("deck", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Reports a card donation identified only by the string "RequestId".
		/// </summary>
		public class LogEventRequest_CardDonated : GSTypedRequest<LogEventRequest_CardDonated, LogEventResponse>
		{
			public LogEventRequest_CardDonated() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CardDonated");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			/// <summary>
			/// Stored with AddString, so the id is kept as text in whatever format the caller holds
			/// it.
			/// </summary>
			public LogEventRequest_CardDonated Set_RequestId(string value)
			{
				request.AddString("RequestId", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CardDonated" with the same "RequestId" attribute.
		/// </summary>
		public class LogChallengeEventRequest_CardDonated : GSTypedRequest<LogChallengeEventRequest_CardDonated, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CardDonated() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CardDonated");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CardDonated SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CardDonated Set_RequestId(string value)
			{
				request.AddString("RequestId", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Reports a card request with the card's string "CardName" and a numeric "AmountNeeded".
		/// </summary>
		public class LogEventRequest_CardRequested : GSTypedRequest<LogEventRequest_CardRequested, LogEventResponse>
		{
			public LogEventRequest_CardRequested() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CardRequested");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			public LogEventRequest_CardRequested Set_CardName(string value)
			{
				request.AddString("CardName", value);
				return this;
			}
			
			/// <summary>
			/// The amount is a long and no range check happens here, so zero or negative values
			/// reach the request as given.
			/// </summary>
			public LogEventRequest_CardRequested Set_AmountNeeded(long value)
			{
				request.AddNumber("AmountNeeded", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CardRequested" with the same two attributes.
		/// </summary>
		public class LogChallengeEventRequest_CardRequested : GSTypedRequest<LogChallengeEventRequest_CardRequested, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CardRequested() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CardRequested");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CardRequested SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CardRequested Set_CardName(string value)
			{
				request.AddString("CardName", value);
				return this;
			}
			
			public LogChallengeEventRequest_CardRequested Set_AmountNeeded(long value)
			{
				request.AddNumber("AmountNeeded", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Claims several card requests at once by passing their ids as one GSData object under
		/// "RequestIds", unlike "CardDonated", which takes a single string id.
		/// </summary>
		public class LogEventRequest_CardRequestsClaimed : GSTypedRequest<LogEventRequest_CardRequestsClaimed, LogEventResponse>
		{
			public LogEventRequest_CardRequestsClaimed() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CardRequestsClaimed");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			/// <summary>
			/// RequestIds is nested as an object, so the caller must pack the ids into GSData
			/// before calling this.
			/// </summary>
			public LogEventRequest_CardRequestsClaimed Set_RequestIds(GSData value)
			{
				request.AddObject("RequestIds", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Challenge-scoped form of "CardRequestsClaimed", with the same "RequestIds" object.
		/// </summary>
		public class LogChallengeEventRequest_CardRequestsClaimed : GSTypedRequest<LogChallengeEventRequest_CardRequestsClaimed, LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_CardRequestsClaimed() : 
					base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "CardRequestsClaimed");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogChallengeEventResponse((GSData)response);
			}
			public LogChallengeEventRequest_CardRequestsClaimed SetChallengeInstanceId(string challengeInstanceId) {
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
			
			public LogChallengeEventRequest_CardRequestsClaimed Set_RequestIds(GSData value)
			{
				request.AddObject("RequestIds", value);
				return this;
			}
			
		}
			
		/// <summary>
		/// Reports an unlocked card with two strings, "CardName" and "Source".
		/// </summary>
		public class LogEventRequest_CardUnlocked : GSTypedRequest<LogEventRequest_CardUnlocked, LogEventResponse>
		{
			public LogEventRequest_CardUnlocked() : 
					base("LogEventRequest")
			{
				request.AddString("eventKey", "CardUnlocked");
			}
			protected override GSTypedResponse BuildResponse(GSObject response) {
				return new LogEventResponse((GSData)response);
			}
			
			public LogEventRequest_CardUnlocked Set_CardName(string value)
			{
				request.AddString("CardName", value);
				return this;
			}
			
			/// <summary>
			/// This class does not limit "Source" to set values; any string the caller passes is
			/// stored as given.
			/// </summary>
			public LogEventRequest_CardUnlocked Set_Source(string value)
			{
				request.AddString("Source", value);
				return this;
			}
			
		}
			
	}
