// Stand-in for the GameSparks SDK's built-in requests the game sends (authentication, registration, device authentication)
// and the responses it reads, with the event responses of the generated request classes.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data) { }

		public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
	}

	public class LogChallengeEventResponse : GSTypedResponse
	{
		public LogChallengeEventResponse(GSData data) : base(data) { }

		public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
	}

	/// <summary>
	/// This stub exposes only DisplayName and UserId, while the SDK's AuthenticationResponse also
	/// carries fields such as AuthToken, NewPlayer and ScriptData.
	/// </summary>
	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data) { }

		public string DisplayName { get { return response.GetString("displayName"); } }

		public string UserId { get { return response.GetString("userId"); } }
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data) { }

		public string UserId { get { return response.GetString("userId"); } }
	}
}

namespace GameSparks.Api.Requests
{
	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest") { }

		protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }

		public AuthenticationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }

		public AuthenticationRequest SetPassword(string password) { request.AddString("password", password); return this; }
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base("RegistrationRequest") { }

		protected override GSTypedResponse BuildResponse(GSObject response) { return new RegistrationResponse(response); }

		public RegistrationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }

		public RegistrationRequest SetPassword(string password) { request.AddString("password", password); return this; }

		public RegistrationRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
	}

	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
		{
			request.AddString("deviceId", GS.GSPlatform.DeviceId);
		}

		protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
	}
}
