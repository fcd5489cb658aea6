/*
 * Wraps the GameSparks SDK sign-in flows: username/password login, registration and device
 * authentication. Each request is recorded in a pending set before it is sent and removed after
 * its callback runs. TryAuthenticated picks a path from the current state and queues callers
 * behind in-flight requests until that set empties. Identity fields are restored from and written
 * back to a string-keyed dictionary. Every SDK authentication triggers a durable game-version
 * update until Delete detaches that handler.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using MELROREN.Utilities;
using UnityEngine;

namespace GameSparks
{
	public class GameSparksAuthenticator : GameSparksControllerBase
	{
		private const string UsernameKey          = "Username";
		private const string LastUsernameKey      = "LastUsername";
		private const string PasswordKey          = "Password";
		private const string DisplayNameKey       = "DisplayName";
		private const string DeviceUserIdKey      = "DeviceUserId";
		private const string GameVersionJsonKey   = "GameVersion";
		
		public event Action LoggedInEvent;
		public event Action LoggedOutEvent;
		public event Action RegisteredEvent;
		public event Action DeviceAuthenticatedEvent;
		
		/// <summary>
		/// True only for an account login: the SDK session is authenticated, its user id differs
		/// from the one recorded by device authentication, and a username is held.
		/// </summary>
		public bool IsLoggedIn
		{
			get { return IsAuthenticated && GS.GSPlatform.UserId != DeviceUserId && !string.IsNullOrEmpty(CurrentUsername); }
		}
		
		public bool IsAuthenticated
		{
			get { return GS.Available && GS.Authenticated && !string.IsNullOrEmpty(GS.GSPlatform.UserId); }
		}

		/// <summary>
		/// Any entry in the pending set counts as authentication in progress, including a stale one
		/// that has not been pruned yet.
		/// </summary>
		public bool IsAuthenticating
		{
			get { return _pendingAuthenticationRequests.Count > 0; }
		}
		
		public string LastUsername
		{
			get; private set;
		}

		public string CurrentUsername
		{
			get; private set;
		}
		
		public string DisplayName
		{
			get; private set;
		}
		
		public string UserId
		{
			get { return GS.Authenticated ? GS.GSPlatform.UserId : string.Empty; }
		}
		
		public string DeviceUserId
		{
			get; private set;
		}

		/// <summary>
		/// The in-memory password is written alongside the identity fields, so after Deserialize,
		/// TryAuthenticated can reuse the stored credentials.
		/// </summary>
		public Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			
			StorageHelpers.DictionaryField.Set(dictionary, UsernameKey, CurrentUsername);
			StorageHelpers.DictionaryField.Set(dictionary, LastUsernameKey, LastUsername);
			StorageHelpers.DictionaryField.Set(dictionary, PasswordKey, _usingPassword);
			StorageHelpers.DictionaryField.Set(dictionary, DisplayNameKey, DisplayName);
			StorageHelpers.DictionaryField.Set(dictionary, DeviceUserIdKey, DeviceUserId);
			
			return dictionary;
		}

		public GameSparksAuthenticator(Dictionary<string, object> storage)
		{
			Deserialize(storage);
			
			// The update is sent at once when the SDK is already authenticated, because the
			// subscription only reacts to later authentications.
			GS.GameSparksAuthenticated += SendUpdateGameVersion;
			if (GS.Authenticated)
			{
				SendUpdateGameVersion(string.Empty);
			}
		}
		
		private void Deserialize(Dictionary<string, object> storage)
		{					   
			CurrentUsername = StorageHelpers.DictionaryField.Get(storage, string.Empty, UsernameKey);
			// LastUsername falls back to its own stored entry only when no current username was
			// saved; otherwise it mirrors the current username.
			LastUsername    = string.IsNullOrEmpty(CurrentUsername) ? StorageHelpers.DictionaryField.Get(storage, string.Empty, LastUsernameKey) : CurrentUsername;
			_usingPassword  = StorageHelpers.DictionaryField.Get(storage, string.Empty, PasswordKey);
			DisplayName     = StorageHelpers.DictionaryField.Get(storage, string.Empty, DisplayNameKey);
			DeviceUserId    = StorageHelpers.DictionaryField.Get(storage, string.Empty, DeviceUserIdKey);
		}

		/// <summary>
		/// Detaches from the SDK event and forgets pending requests; waiters already queued by
		/// TryAuthenticated stay subscribed.
		/// </summary>
		public void Delete()
		{
			GS.GameSparksAuthenticated -= SendUpdateGameVersion;
			_pendingAuthenticationRequests.Clear();
		}
		
		public void Login(string username, string password, Action<Result> callback)
		{
			if (!GS.Available)
			{
				callback.Fire(new Result(GSError.NoConnection));
				return;
			}
			
			GSRequestData scriptData = new GSRequestData();
			scriptData.AddString(GameVersionJsonKey, "1.4.12");
			
			AuthenticationRequest request = new AuthenticationRequest()
				.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
				.SetUserName(username)
				.SetPassword(password)
				.SetScriptData(scriptData);
			
			// Registering the request before Send keeps IsAuthenticating true until
			// OnAuthenticationResponseProcessed runs at the end of the response handler.
			AddAuthenticationRequest(request);
				
			request.Send(response =>
			{
				if (!response.HasErrors)
				{
					LastUsername = username;
					CurrentUsername = username;
					DisplayName = response.DisplayName;
					_usingPassword = password;
				}

				Result result = FormulateResult(response);
				// Unrecognised credentials trigger Logout, which clears the stored username and
				// password and resets the SDK, so a later TryAuthenticated does not retry them.
				if (result.Error == GSError.Other)
				{
					LogErrors(response);
				}
				else if (result.Error == GSError.InvalidUserOrPassword)
				{
					Logout();
				}

				// LoggedInEvent fires before the caller's callback, and the pending entry is
				// removed only after both, so waiters queued by TryAuthenticated run last.
				if (result.Success)
				{
					LoggedInEvent.Fire();
				}
				callback.Fire(result);
				
				OnAuthenticationResponseProcessed(request);
			});
		}

		public void Register(string displayName, string username, string password, Action<Result> callback)
		{
			if (!GS.Available)
			{
				callback.Fire(new Result(GSError.NoConnection));
				return;
			}
			
			GSRequestData scriptData = new GSRequestData();
			scriptData.AddString(GameVersionJsonKey, "1.4.12");
			
			RegistrationRequest request = new RegistrationRequest()
				.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
				.SetUserName(username)
				.SetPassword(password)
				.SetDisplayName(displayName)
				.SetScriptData(scriptData);
			
			AddAuthenticationRequest(request);
			
			request.Send(response =>
			{
				if (!response.HasErrors)
				{
					DisplayName = displayName;
					LastUsername = username;
					CurrentUsername = username;
					_usingPassword = password;
					// Copies the registered account's user id onto the SDK platform, which the
					// IsLoggedIn and UserId getters read.
					GS.GSPlatform.UserId = response.UserId;
				}

				Result result = FormulateResult(response);
				if (result.Error == GSError.Other)
				{
					LogErrors(response);
				}

				if (result.Success)
				{
					RegisteredEvent.Fire();
				}
					
				callback.Fire(result);
				
				OnAuthenticationResponseProcessed(request);
			});
		}
		
		/// <summary>
		/// Runs the action once some authentication attempt has finished, not necessarily a
		/// successful one: immediately when authenticated, after in-flight requests drain, after a
		/// login with stored credentials, or after device authentication. Example: the stored login
		/// is rejected as invalid. Its callback runs Logout and re-enters here while the request is
		/// still pending, so the retry waits. Once the set empties, it finds no credentials and,
		/// unless authenticated by then, authenticates by device.
		/// </summary>
		public void TryAuthenticated(Action action)
		{
			if (IsAuthenticated)
			{
				action();
			}
			else if (IsAuthenticating)
			{
				// Re-evaluates from the start once the pending set empties, since the state may
				// have changed in the meantime.
				SubscribeToInternalAuthenticatedCallback(() => TryAuthenticated(action));
			}
			else if (!string.IsNullOrEmpty(CurrentUsername) && !string.IsNullOrEmpty(_usingPassword))
			{
				Login(CurrentUsername, _usingPassword, result =>
				{
					// Errors of kind Other were already logged by Login, so only the other kinds
					// are logged here.
					if (result.Error != GSError.None && result.Error != GSError.Other)
					{
						Debug.LogFormat("[GS] Error while authenticating with user:\n{0}", result.Error);
					}
					if (result.Error == GSError.InvalidUserOrPassword)
					{
						TryAuthenticated(action);
					}
					else
					{
						action();
					}
				});
			}
			else
			{
				AuthenticateWithDevice(result=>
				{
					if (result.Error != GSError.None && result.Error != GSError.Other)
					{
						Debug.LogFormat("[GS] Error while authenticating with device:\n{0}", result.Error);
					}
					action();
				});
			}
		}

		public void AuthenticateWithDevice(Action<Result> callback)
		{
			if (!GS.Available)
			{
				callback.Fire(new Result(GSError.NoConnection));
				return;
			}
			
			GSRequestData scriptData = new GSRequestData();
			scriptData.AddString(GameVersionJsonKey, "1.4.12");
			
			DeviceAuthenticationRequest request = new DeviceAuthenticationRequest();
			request.SetScriptData(scriptData);
			AddAuthenticationRequest(request);
			
			request.Send(response =>
			{
				Result result = FormulateResult(response);
				if (result.Error == GSError.Other)
				{
					LogErrors(response);
				}
				
				if (!response.HasErrors)
				{
					CurrentUsername = string.Empty;
					_usingPassword = string.Empty;
					// Recording this id makes IsLoggedIn false while the session belongs to the
					// device user. Clearing the credentials stops TryAuthenticated from attempting
					// a password login.
					DeviceUserId = response.UserId;
					DeviceAuthenticatedEvent.Fire();
				}
				
				callback.Fire(result);
				
				OnAuthenticationResponseProcessed(request);
			});
		}
		
		public void SwitchUser(string username, string password, Action<Result> callback)
		{
			// Switching to the name last used is refused with GSError.Other without contacting the
			// server.
			if (username == LastUsername)
			{
				callback.Fire(new Result(GSError.Other));
				return;
			}

			Login(username, password, callback);
		}

		public void Logout()
		{
			// Captured before the username is cleared, because IsLoggedIn depends on it.
			bool wasLoggedIn = IsLoggedIn;
			_usingPassword = string.Empty;
			CurrentUsername = string.Empty;
			GS.Reset();
					
			if (wasLoggedIn)
			{
				// The handler is declared before it is assigned so it can unsubscribe itself,
				// which makes LoggedOutEvent fire once, on the next SDK availability notification
				// after the reset.
				Action<bool> onAvailableCallback = null;
				onAvailableCallback = available =>
				{
					GS.GameSparksAvailable -= onAvailableCallback;
					LoggedOutEvent.Fire();
				};
				GS.GameSparksAvailable += onAvailableCallback;
			}
		}

		/// <summary>
		/// The string parameter only matches the SDK event signature and is ignored. The update is
		/// sent through TryAuthenticated, which may first log in or authenticate the device.
		/// </summary>
		private void SendUpdateGameVersion(string obj)
		{
			TryAuthenticated(() =>
			{
				new LogEventRequest_UpdateGameVersion()
					.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
					.Set_Version("1.4.12")
					.SetDurable(true)
					.Send(response =>
					{
						Result result = FormulateResult(response);

						if (!result.Success)
						{
							LogErrors(response);
						}
					});
			});
		}
		
		#region authentication_request_bookkeeping
		private void AddAuthenticationRequest(object requestHandle)
		{
			_pendingAuthenticationRequests.Add(new KeyValuePair<long,object>(DateTime.UtcNow.Ticks, requestHandle));
		}
		
		private void OnAuthenticationResponseProcessed(object requestHandle)
		{
			// Also prunes entries older than RequestTimeoutSeconds, so a request whose response
			// never arrived cannot block waiters forever; with the default 10 seconds, an entry
			// added 12 seconds ago is removed here.
			long removeRequestBefore = DateTime.UtcNow.Ticks - new TimeSpan(0, 0, RequestTimeoutSeconds).Ticks;
			// Waiters are released only when this call removed something and left the set empty.
			// Example: with two requests pending, the first response leaves one entry and releases
			// nobody; the second response releases all waiters.
			if (_pendingAuthenticationRequests.RemoveWhere(kvp => kvp.Value == requestHandle || kvp.Key < removeRequestBefore) > 0 && _pendingAuthenticationRequests.Count == 0)
			{
				// Copied and cleared before firing, so waiters that subscribe again land in a
				// fresh list and do not run in this pass.
				Action callback = _receivedAuthenticationResponseEvent;
				_receivedAuthenticationResponseEvent = null;
				callback.Fire();
			}
		}
		
		private void SubscribeToInternalAuthenticatedCallback(Action action)
		{
			_receivedAuthenticationResponseEvent += action;
		}
		#endregion
	  
	  
		/// <summary>
		/// Password of the current account login, kept in memory and serialized; it is emptied by
		/// device authentication and by Logout.
		/// </summary>
		private string _usingPassword = string.Empty;
		/// <summary>
		/// Pairs of enqueue time in UTC ticks and the request object; removal matches the request
		/// by reference or drops the entry by age.
		/// </summary>
		private HashSet<KeyValuePair<long, object>> _pendingAuthenticationRequests = new HashSet<KeyValuePair<long, object>>();
		/// <summary>
		/// Waiters queued by TryAuthenticated while requests are pending.
		/// </summary>
		private event Action _receivedAuthenticationResponseEvent;
	}
}
