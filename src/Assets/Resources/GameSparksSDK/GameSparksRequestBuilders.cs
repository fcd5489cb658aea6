#pragma warning disable 1591

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Sends the CardUnlocked event in its challenge form. The first generic argument names this
	/// class itself, and the second names the response type that BuildResponse must produce.
	/// </summary>
	public class LogChallengeEventRequest_CardUnlocked : GSTypedRequest<LogChallengeEventRequest_CardUnlocked,LogChallengeEventResponse>
	{
		/// <summary>
		/// The eventKey is written in the constructor, before any setter can run, so every instance
		/// carries it even when no Set_ method is called. The string given to base selects the
		/// challenge form of the request, and the eventKey selects which event it logs.
		/// </summary>
		public LogChallengeEventRequest_CardUnlocked() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CardUnlocked");
		}
		
		/// <summary>
		/// The cast to GSData throws InvalidCastException if the object passed in is some other
		/// kind of GSObject. Nothing here catches that exception, so it reaches whatever called
		/// BuildResponse.
		/// </summary>
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Ties this event to one challenge instance. The id is written as given with no check, and
		/// the method returns this so it can sit anywhere in a call chain.
		/// </summary>
		public LogChallengeEventRequest_CardUnlocked SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// Keys such as "CardName" are written exactly as spelled, case included. For example, new
		/// LogChallengeEventRequest_CardUnlocked().SetChallengeInstanceId(id).Set_CardName("a").Set_Source("b")
		/// leaves four keys in the request: eventKey, challengeInstanceId, CardName and Source.
		/// </summary>
		public LogChallengeEventRequest_CardUnlocked Set_CardName( string value )
		{
			request.AddString("CardName", value);
			return this;
		}
		/// <summary>
		/// Source is plain text like CardName. No setter in this class writes a numeric or object
		/// attribute.
		/// </summary>
		public LogChallengeEventRequest_CardUnlocked Set_Source( string value )
		{
			request.AddString("Source", value);
			return this;
		}
	}
	/// <summary>
	/// Plain form of the CardUpgraded event. It uses the same eventKey as the challenge class
	/// below, but it is sent as a LogEventRequest, answered with a LogEventResponse, and has no
	/// challenge id setter.
	/// </summary>
	public class LogEventRequest_CardUpgraded : GSTypedRequest<LogEventRequest_CardUpgraded,LogEventResponse>
	{
		public LogEventRequest_CardUpgraded() : base("LogEventRequest"){
			request.AddString("eventKey", "CardUpgraded");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			// The reply is wrapped as a LogEventResponse, matching the second generic argument.
			// The same InvalidCastException applies if the object is not a GSData.
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CardUpgraded Set_CardName( string value )
		{
			request.AddString("CardName", value);
			return this;
		}
		/// <summary>
		/// CardLevel goes through AddNumber rather than AddString, so it is sent as a number and
		/// not as text. The parameter is long, so an int level widens without a cast.
		/// </summary>
		public LogEventRequest_CardUpgraded Set_CardLevel( long value )
		{
			request.AddNumber("CardLevel", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of CardUpgraded. It carries the same two attributes as the plain class plus
	/// the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_CardUpgraded : GSTypedRequest<LogChallengeEventRequest_CardUpgraded,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CardUpgraded() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CardUpgraded");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CardUpgraded SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CardUpgraded Set_CardName( string value )
		{
			request.AddString("CardName", value);
			return this;
		}
		public LogChallengeEventRequest_CardUpgraded Set_CardLevel( long value )
		{
			// Numeric like its plain counterpart, so both forms send CardLevel with the same type.
			request.AddNumber("CardLevel", value);
			return this;
		}
	}
	/// <summary>
	/// Plain CloudSaveFetchMetaData event. Its single attribute, DataID, picks which saved item the
	/// event refers to.
	/// </summary>
	public class LogEventRequest_CloudSaveFetchMetaData : GSTypedRequest<LogEventRequest_CloudSaveFetchMetaData,LogEventResponse>
	{
		public LogEventRequest_CloudSaveFetchMetaData() : base("LogEventRequest"){
			request.AddString("eventKey", "CloudSaveFetchMetaData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// DataID is the only attribute this event sets. If it is never called, the request carries
		/// only the eventKey.
		/// </summary>
		public LogEventRequest_CloudSaveFetchMetaData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of CloudSaveFetchMetaData, adding only the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_CloudSaveFetchMetaData : GSTypedRequest<LogChallengeEventRequest_CloudSaveFetchMetaData,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CloudSaveFetchMetaData() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CloudSaveFetchMetaData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CloudSaveFetchMetaData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CloudSaveFetchMetaData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
	}
	/// <summary>
	/// Plain CloudSavePullData event. It has the same single DataID attribute as the metadata
	/// fetch, and only the eventKey differs.
	/// </summary>
	public class LogEventRequest_CloudSavePullData : GSTypedRequest<LogEventRequest_CloudSavePullData,LogEventResponse>
	{
		public LogEventRequest_CloudSavePullData() : base("LogEventRequest"){
			request.AddString("eventKey", "CloudSavePullData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CloudSavePullData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of CloudSavePullData.
	/// </summary>
	public class LogChallengeEventRequest_CloudSavePullData : GSTypedRequest<LogChallengeEventRequest_CloudSavePullData,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CloudSavePullData() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CloudSavePullData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CloudSavePullData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CloudSavePullData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
	}
	/// <summary>
	/// Plain CloudSavePushData event. It carries three attributes of three kinds: DataID as text,
	/// MetaData as a nested GSData object, and Data as a string.
	/// </summary>
	public class LogEventRequest_CloudSavePushData : GSTypedRequest<LogEventRequest_CloudSavePushData,LogEventResponse>
	{
		public LogEventRequest_CloudSavePushData() : base("LogEventRequest"){
			request.AddString("eventKey", "CloudSavePushData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CloudSavePushData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
		/// <summary>
		/// AddObject nests the caller's GSData under "MetaData" as an object instead of flattening
		/// its fields into the request. The caller therefore builds the metadata structure before
		/// this call.
		/// </summary>
		public LogEventRequest_CloudSavePushData Set_MetaData( GSData value )
		{
			request.AddObject("MetaData", value);
			return this;
		}
		/// <summary>
		/// The payload is a single string, so any structured save content has to be turned into
		/// text by the caller before it is passed here.
		/// </summary>
		public LogEventRequest_CloudSavePushData Set_Data( string value )
		{
			request.AddString("Data", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of CloudSavePushData. It has the same three attributes plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_CloudSavePushData : GSTypedRequest<LogChallengeEventRequest_CloudSavePushData,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CloudSavePushData() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CloudSavePushData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CloudSavePushData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_CloudSavePushData Set_DataID( string value )
		{
			request.AddString("DataID", value);
			return this;
		}
		public LogChallengeEventRequest_CloudSavePushData Set_MetaData( GSData value )
		{
			request.AddObject("MetaData", value);
			return this;
		}
		public LogChallengeEventRequest_CloudSavePushData Set_Data( string value )
		{
			request.AddString("Data", value);
			return this;
		}
	}
	/// <summary>
	/// GetCardRequests has no attributes beyond the eventKey, so a freshly constructed instance is
	/// already complete and can be sent as is.
	/// </summary>
	public class LogEventRequest_GetCardRequests : GSTypedRequest<LogEventRequest_GetCardRequests,LogEventResponse>
	{
		public LogEventRequest_GetCardRequests() : base("LogEventRequest"){
			request.AddString("eventKey", "GetCardRequests");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of GetCardRequests. Its only setter is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GetCardRequests : GSTypedRequest<LogChallengeEventRequest_GetCardRequests,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetCardRequests() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetCardRequests");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetCardRequests SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	/// <summary>
	/// GetFriendCode has no attributes. The constructor's eventKey is all the request carries.
	/// </summary>
	public class LogEventRequest_GetFriendCode : GSTypedRequest<LogEventRequest_GetFriendCode,LogEventResponse>
	{
		public LogEventRequest_GetFriendCode() : base("LogEventRequest"){
			request.AddString("eventKey", "GetFriendCode");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of GetFriendCode, with the challenge instance id as its only setter.
	/// </summary>
	public class LogChallengeEventRequest_GetFriendCode : GSTypedRequest<LogChallengeEventRequest_GetFriendCode,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetFriendCode() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetFriendCode");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetFriendCode SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	/// <summary>
	/// Plain GetFriendsFeed event, with one numeric cut-off attribute.
	/// </summary>
	public class LogEventRequest_GetFriendsFeed : GSTypedRequest<LogEventRequest_GetFriendsFeed,LogEventResponse>
	{
		public LogEventRequest_GetFriendsFeed() : base("LogEventRequest"){
			request.AddString("eventKey", "GetFriendsFeed");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The key is "UntilTimeUtc" with a capital U. The value is sent as a number through
		/// AddNumber.
		/// </summary>
		public LogEventRequest_GetFriendsFeed Set_UntilTimeUtc( long value )
		{
			request.AddNumber("UntilTimeUtc", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GetFriendsFeed.
	/// </summary>
	public class LogChallengeEventRequest_GetFriendsFeed : GSTypedRequest<LogChallengeEventRequest_GetFriendsFeed,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetFriendsFeed() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetFriendsFeed");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetFriendsFeed SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GetFriendsFeed Set_UntilTimeUtc( long value )
		{
			request.AddNumber("UntilTimeUtc", value);
			return this;
		}
	}
	/// <summary>
	/// Plain GetGlobalFeed event, with a time cut-off and an entry limit, both numeric.
	/// </summary>
	public class LogEventRequest_GetGlobalFeed : GSTypedRequest<LogEventRequest_GetGlobalFeed,LogEventResponse>
	{
		public LogEventRequest_GetGlobalFeed() : base("LogEventRequest"){
			request.AddString("eventKey", "GetGlobalFeed");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The key here is "untilTimeUtc" in lower camel case, while the friends-feed builders
		/// write "UntilTimeUtc". The two events therefore send differently spelled keys.
		/// </summary>
		public LogEventRequest_GetGlobalFeed Set_untilTimeUtc( long value )
		{
			request.AddNumber("untilTimeUtc", value);
			return this;
		}
		/// <summary>
		/// Sent as a number. The long parameter is passed through as is, with no range check here
		/// for zero or negative counts.
		/// </summary>
		public LogEventRequest_GetGlobalFeed Set_maxEntryCount( long value )
		{
			request.AddNumber("maxEntryCount", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GetGlobalFeed. Its keys are spelled the same as the plain class, including
	/// the lower-case "untilTimeUtc" and "maxEntryCount".
	/// </summary>
	public class LogChallengeEventRequest_GetGlobalFeed : GSTypedRequest<LogChallengeEventRequest_GetGlobalFeed,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetGlobalFeed() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetGlobalFeed");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetGlobalFeed SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GetGlobalFeed Set_untilTimeUtc( long value )
		{
			request.AddNumber("untilTimeUtc", value);
			return this;
		}
		public LogChallengeEventRequest_GetGlobalFeed Set_maxEntryCount( long value )
		{
			request.AddNumber("maxEntryCount", value);
			return this;
		}
	}
	/// <summary>
	/// Plain GetLeaderboardData event. Its five attributes are a leaderboard short code as text,
	/// two numeric paging values, and two nested GSData objects.
	/// </summary>
	public class LogEventRequest_GetLeaderboardData : GSTypedRequest<LogEventRequest_GetLeaderboardData,LogEventResponse>
	{
		public LogEventRequest_GetLeaderboardData() : base("LogEventRequest"){
			request.AddString("eventKey", "GetLeaderboardData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_GetLeaderboardData Set_LeaderboardShortCode( string value )
		{
			request.AddString("LeaderboardShortCode", value);
			return this;
		}
		/// <summary>
		/// For example, Set_EntryCount(10).Set_EntryOffset(20) writes EntryCount 10 and EntryOffset
		/// 20 as numbers. Neither value is checked or related to the other here.
		/// </summary>
		public LogEventRequest_GetLeaderboardData Set_EntryCount( long value )
		{
			request.AddNumber("EntryCount", value);
			return this;
		}
		public LogEventRequest_GetLeaderboardData Set_EntryOffset( long value )
		{
			request.AddNumber("EntryOffset", value);
			return this;
		}
		/// <summary>
		/// AroundMe and FriendsOnly take a GSData object rather than a bool. The caller builds that
		/// object, and AddObject nests it under the key.
		/// </summary>
		public LogEventRequest_GetLeaderboardData Set_AroundMe( GSData value )
		{
			request.AddObject("AroundMe", value);
			return this;
		}
		public LogEventRequest_GetLeaderboardData Set_FriendsOnly( GSData value )
		{
			request.AddObject("FriendsOnly", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GetLeaderboardData. It has the same five attributes plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_GetLeaderboardData : GSTypedRequest<LogChallengeEventRequest_GetLeaderboardData,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetLeaderboardData() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetLeaderboardData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetLeaderboardData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GetLeaderboardData Set_LeaderboardShortCode( string value )
		{
			request.AddString("LeaderboardShortCode", value);
			return this;
		}
		public LogChallengeEventRequest_GetLeaderboardData Set_EntryCount( long value )
		{
			request.AddNumber("EntryCount", value);
			return this;
		}
		public LogChallengeEventRequest_GetLeaderboardData Set_EntryOffset( long value )
		{
			request.AddNumber("EntryOffset", value);
			return this;
		}
		public LogChallengeEventRequest_GetLeaderboardData Set_AroundMe( GSData value )
		{
			request.AddObject("AroundMe", value);
			return this;
		}
		public LogChallengeEventRequest_GetLeaderboardData Set_FriendsOnly( GSData value )
		{
			request.AddObject("FriendsOnly", value);
			return this;
		}
	}
	/// <summary>
	/// Plain GetProperties event, whose only attribute is a short code string.
	/// </summary>
	public class LogEventRequest_GetProperties : GSTypedRequest<LogEventRequest_GetProperties,LogEventResponse>
	{
		public LogEventRequest_GetProperties() : base("LogEventRequest"){
			request.AddString("eventKey", "GetProperties");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_GetProperties Set_ShortCode( string value )
		{
			request.AddString("ShortCode", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GetProperties.
	/// </summary>
	public class LogChallengeEventRequest_GetProperties : GSTypedRequest<LogChallengeEventRequest_GetProperties,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetProperties() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "GetProperties");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GetProperties SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GetProperties Set_ShortCode( string value )
		{
			request.AddString("ShortCode", value);
			return this;
		}
	}
	/// <summary>
	/// Plain TournamentBattleLost event. It carries the deck as a nested GSData object, the level
	/// as a number and the match id as text.
	/// </summary>
	public class LogEventRequest_TournamentBattleLost : GSTypedRequest<LogEventRequest_TournamentBattleLost,LogEventResponse>
	{
		public LogEventRequest_TournamentBattleLost() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentBattleLost");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The deck is nested as an object, so its inner layout is whatever GSData the caller
		/// builds.
		/// </summary>
		public LogEventRequest_TournamentBattleLost Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogEventRequest_TournamentBattleLost Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
		/// <summary>
		/// MatchId is text. It is one of the attributes that separates the battle-result events
		/// from TournamentEnter and TournamentGetMatch, which have no match id setter.
		/// </summary>
		public LogEventRequest_TournamentBattleLost Set_MatchId( string value )
		{
			request.AddString("MatchId", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of TournamentBattleLost.
	/// </summary>
	public class LogChallengeEventRequest_TournamentBattleLost : GSTypedRequest<LogChallengeEventRequest_TournamentBattleLost,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentBattleLost() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentBattleLost");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentBattleLost SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleLost Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleLost Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleLost Set_MatchId( string value )
		{
			request.AddString("MatchId", value);
			return this;
		}
	}
	/// <summary>
	/// Plain TournamentBattleWon event. Its attributes and keys are the same as
	/// TournamentBattleLost, so only the eventKey tells the two results apart.
	/// </summary>
	public class LogEventRequest_TournamentBattleWon : GSTypedRequest<LogEventRequest_TournamentBattleWon,LogEventResponse>
	{
		public LogEventRequest_TournamentBattleWon() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentBattleWon");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_TournamentBattleWon Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogEventRequest_TournamentBattleWon Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
		public LogEventRequest_TournamentBattleWon Set_MatchId( string value )
		{
			request.AddString("MatchId", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of TournamentBattleWon.
	/// </summary>
	public class LogChallengeEventRequest_TournamentBattleWon : GSTypedRequest<LogChallengeEventRequest_TournamentBattleWon,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentBattleWon() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentBattleWon");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentBattleWon SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleWon Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleWon Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentBattleWon Set_MatchId( string value )
		{
			request.AddString("MatchId", value);
			return this;
		}
	}
	/// <summary>
	/// TournamentClaimRewards has no attributes beyond the eventKey.
	/// </summary>
	public class LogEventRequest_TournamentClaimRewards : GSTypedRequest<LogEventRequest_TournamentClaimRewards,LogEventResponse>
	{
		public LogEventRequest_TournamentClaimRewards() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentClaimRewards");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of TournamentClaimRewards, with the challenge instance id as its only setter.
	/// </summary>
	public class LogChallengeEventRequest_TournamentClaimRewards : GSTypedRequest<LogChallengeEventRequest_TournamentClaimRewards,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentClaimRewards() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentClaimRewards");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentClaimRewards SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	/// <summary>
	/// Plain TournamentEnter event. It carries Deck and Level but no MatchId.
	/// </summary>
	public class LogEventRequest_TournamentEnter : GSTypedRequest<LogEventRequest_TournamentEnter,LogEventResponse>
	{
		public LogEventRequest_TournamentEnter() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentEnter");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Deck is nested under the same key as in the battle-result builders.
		/// </summary>
		public LogEventRequest_TournamentEnter Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogEventRequest_TournamentEnter Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of TournamentEnter.
	/// </summary>
	public class LogChallengeEventRequest_TournamentEnter : GSTypedRequest<LogChallengeEventRequest_TournamentEnter,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentEnter() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentEnter");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentEnter SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_TournamentEnter Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentEnter Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
	}
	/// <summary>
	/// Plain TournamentGetMatch event. It has the same Deck and Level attributes as
	/// TournamentEnter, and only the eventKey differs.
	/// </summary>
	public class LogEventRequest_TournamentGetMatch : GSTypedRequest<LogEventRequest_TournamentGetMatch,LogEventResponse>
	{
		public LogEventRequest_TournamentGetMatch() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentGetMatch");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_TournamentGetMatch Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogEventRequest_TournamentGetMatch Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of TournamentGetMatch.
	/// </summary>
	public class LogChallengeEventRequest_TournamentGetMatch : GSTypedRequest<LogChallengeEventRequest_TournamentGetMatch,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentGetMatch() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentGetMatch");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentGetMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_TournamentGetMatch Set_Deck( GSData value )
		{
			request.AddObject("Deck", value);
			return this;
		}
		public LogChallengeEventRequest_TournamentGetMatch Set_Level( long value )
		{
			request.AddNumber("Level", value);
			return this;
		}
	}
	/// <summary>
	/// TournamentGetState has no attributes beyond the eventKey.
	/// </summary>
	public class LogEventRequest_TournamentGetState : GSTypedRequest<LogEventRequest_TournamentGetState,LogEventResponse>
	{
		public LogEventRequest_TournamentGetState() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentGetState");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of TournamentGetState.
	/// </summary>
	public class LogChallengeEventRequest_TournamentGetState : GSTypedRequest<LogChallengeEventRequest_TournamentGetState,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentGetState() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentGetState");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentGetState SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	/// <summary>
	/// TournamentGetOpponents has no attributes beyond the eventKey.
	/// </summary>
	public class LogEventRequest_TournamentGetOpponents : GSTypedRequest<LogEventRequest_TournamentGetOpponents,LogEventResponse>
	{
		public LogEventRequest_TournamentGetOpponents() : base("LogEventRequest"){
			request.AddString("eventKey", "TournamentGetOpponents");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of TournamentGetOpponents.
	/// </summary>
	public class LogChallengeEventRequest_TournamentGetOpponents : GSTypedRequest<LogChallengeEventRequest_TournamentGetOpponents,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TournamentGetOpponents() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "TournamentGetOpponents");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TournamentGetOpponents SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
	/// <summary>
	/// UpdateGameVersion is built only in the plain LogEventRequest form in this namespace, with no
	/// challenge class alongside it.
	/// </summary>
	public class LogEventRequest_UpdateGameVersion : GSTypedRequest<LogEventRequest_UpdateGameVersion,LogEventResponse>
	{
		public LogEventRequest_UpdateGameVersion() : base("LogEventRequest"){
			request.AddString("eventKey", "UpdateGameVersion");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The version is sent as text, so the caller decides its format. Nothing here parses or
		/// compares it.
		/// </summary>
		public LogEventRequest_UpdateGameVersion Set_Version( string value )
		{
			request.AddString("Version", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Responses{
	using GameSparks.Core;
	
	/// <summary>
	/// Read-only view over one leaderboard entry held in a GSData. Each property reads its key from
	/// the stored data every time it is accessed, instead of copying values at construction.
	/// </summary>
	public class _LeaderboardEntry_GlobalScoreLB
	{
		/// <summary>
		/// Holds the reference passed to the constructor. Later changes made to that same GSData
		/// object are seen by the properties, because the getters read it on every access.
		/// </summary>
		private GSData response;
		
		/// <summary>
		/// The argument is stored without a null check. If null is passed, every property getter
		/// below throws NullReferenceException when it is read.
		/// </summary>
		public _LeaderboardEntry_GlobalScoreLB(GSData data)
		{
			response = data;
		}
		
		public string UserName{
			// Reads "userName" in lower camel case. Keys are used exactly as written in each
			// getter.
			get{return response.GetString("userName");}
		}
		public string UserId{
			get{return response.GetString("userId");}
		}
		/// <summary>
		/// Rank is a nullable long, so callers must handle the case where it has no value instead
		/// of assuming a number.
		/// </summary>
		public long? Rank{
			get{return response.GetLong("rank");}
		}
		public long? Points{
			// "Points" and "Deck" are capitalised, while "userName", "userId" and "rank" are not.
			// Each getter uses its own spelling.
			get{return response.GetLong("Points");}
		}
		public string Deck{
			// Deck is read as a string here, while the tournament builders above send Deck as a
			// nested GSData object.
			get{return response.GetString("Deck");}
		}
	}
}
