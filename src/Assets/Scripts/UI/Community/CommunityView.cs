/*
 * Drives the community tab: it shows the player's login state, friend code and invite code, and
 * opens alerts or external pages from button clicks. Login state comes in through authenticator
 * and GameSparks events, and each handler funnels into SetData, which stores the login flag and
 * refreshes the labels. Handlers are attached on enable and when the tab is shown, and detached on
 * disable or hide. A shared flag keeps them from being attached twice. Controller lookups are
 * cached on first use from the root controller.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using IXBERO.AlertSystem;
using MELROREN.GameSparks;
using IXBERO.Localization;
namespace MELROREN.UI
{
	public class CommunityView : TabSystem.TabContentView
	{
		[SerializeField]
		private TextMeshProUGUI friendcodeText;
		[SerializeField]
		private TextMeshProUGUI inviteCodeText;
		[SerializeField]
		private TextMeshProUGUI loginText;
		[SerializeField]
		private Button switchUserButton;

		/// <summary>
		/// Filled lazily on first read, so RootController.Instance must exist before any member of
		/// this view touches it.
		/// </summary>
		private Controller.GameSparksControllerForever _gs;
		public Controller.GameSparksControllerForever GameSparksController
		{
			get
			{
				if (_gs == null)
				{
					_gs = Controller.RootController.Instance.GameSparksControllerForever;
				}
				return _gs;
			}
		}
		private global::GameSparks.GameSparksAuthenticator _auth;
		public global::GameSparks.GameSparksAuthenticator Authenticator
		{
			get
			{
				if (_auth == null)
				{
					_auth = GameSparksController.Authenticator;
				}
				return _auth;
			}
		}
		private FriendsController _friends;
		public FriendsController FriendsController
		{
			get
			{
				if (_friends == null)
				{
					_friends = Controller.RootController.Instance.GameSparksControllerForever.FriendsController;
				}
				return _friends;
			}
		}

		/// <summary>
		/// Holds the last state passed to SetData; the login button and the login events read it to
		/// choose an alert or skip a redundant refresh.
		/// </summary>
		private bool _loggedIn = false;
		/// <summary>
		/// Set after the first fill, so later SetData calls leave the friend code label alone for
		/// the lifetime of this view.
		/// </summary>
		private bool _hasSetFriendCode = false;


		/// <summary>
		/// Lets OnEnable followed by ShowContent(true) attach each handler only once.
		/// </summary>
		private bool _subscribed = false;

		private void OnEnable()
		{
			RegisterEventHandlers();
		}
		private void OnDisable()
		{
			UnregisterEventHandlers();
		}

		/// <summary>
		/// Showing pulls the current login state at once, so the labels are correct even if no auth
		/// event fires while the tab is visible.
		/// </summary>
		public override void ShowContent(bool show)
		{
			base.ShowContent(show);
			if(show)
			{
				RegisterEventHandlers();
				SetData(Authenticator.IsLoggedIn);
			}
			else
			{
				UnregisterEventHandlers();
			}
		}

		private void RegisterEventHandlers()
		{
			if(_subscribed)
			{
				return;
			}
			_subscribed = true;
			global::GameSparks.Core.GS.GameSparksAuthenticated += OnGSAuthenticated;
			Authenticator.LoggedInEvent += OnLoggedIn;
			Authenticator.RegisteredEvent += OnRegistered;
			Authenticator.LoggedOutEvent += OnLoggedOut;
		}

		/// <summary>
		/// Clears the flag first so a later register call attaches again; it runs whether or not
		/// handlers are attached.
		/// </summary>
		private void UnregisterEventHandlers()
		{
			_subscribed = false;
			global::GameSparks.Core.GS.GameSparksAuthenticated -= OnGSAuthenticated;
			Authenticator.LoggedInEvent -= OnLoggedIn;
			Authenticator.RegisteredEvent -= OnRegistered;
			Authenticator.LoggedOutEvent -= OnLoggedOut;
		}

		public void OnLoginClicked()
		{
			if (_loggedIn)
			{
				AlertController.Instance.Show<ALDEFENLogoutAlert>(null, null);
			}
			else
			{
				AlertController.Instance.Show<ALDEFENLoginAlert>(null, null);
			}
		}

		public void OnSwitchUserClicked()
		{
			AlertController.Instance.Show<ALDEFENLoginAlert>(null, null);
		}

		public void OnSettingsClicked()
		{
			AlertController.Instance.Show<SettingsAlert>(null, null);
		}

		public void OnAddFriendClicked()
		{
			AlertController.Instance.Show<ALDEFENAddFriendAlert>(null, null);
		}

		public void OpenObneVexWebsite()
		{
			Application.OpenURL("https://www.studio.example/");
		}

		public void OpenObneVexForum()
		{
			Application.OpenURL("https://forums.studio.example/forum/games/deck-adventures-wild-arena/battle-cards-savage-heroes");
		}

		public void OpenNewsletterSubscription()
		{
			AlertController.Instance.Show<ALDEFENNewsletterRegisterAlert>(null, null);
		}

		public void OpenObneVexFacebook()
		{
			Application.OpenURL("https://www.facebook.com/ExampleStudioGames/");
		}

		public void OpenGameFacebook()
		{
			Application.OpenURL("https://www.facebook.com/ExampleStudio-Card-Games/");
		}

		public void OpenGameTwitter()
		{
			Application.OpenURL("https://twitter.com/examplestudio");
		}

		public void OpenGameYoutube()
		{
			Application.OpenURL("https://www.youtube.com/channel/CHANNEL_ID/");
		}

		public void OpenGameInstagram()
		{
			Application.OpenURL("https://www.instagram.com/examplestudiocardgames/");
		}


		#region Update Data from User Authentication

		/// <summary>
		/// The flag is stored before the labels are rebuilt because SetLoginLogout reads _loggedIn.
		/// </summary>
		private void SetData(bool loggedIn)
		{
			_loggedIn = loggedIn;
			SetLoginLogout();
			SetFriendCode();
			SetInviteCode();
		}

		private void OnGSAuthenticated(string playerId)
		{
			SetData(Authenticator.IsLoggedIn);
		}
		private void OnRegistered()
		{
			SetData(Authenticator.IsLoggedIn);
		}
		/// <summary>
		/// Refreshes only on a real change, so a repeated login event while already logged in does
		/// nothing; OnLoggedOut does the same for the other direction.
		/// </summary>
		private void OnLoggedIn()
		{
			if(!_loggedIn)
			{
				SetData(true);
			}
		}
		private void OnLoggedOut()
		{
			if(_loggedIn)
			{
				SetData(false);
			}
		}

		private void SetFriendCode()
		{
			if(!_hasSetFriendCode)
			{
				friendcodeText.SetOriginalText(Localization.Format(Localization.Key("loading_screen.social_your_friendcode"), Localization.Literal(MonoBehaviourSingleton<Webservice.WebClient>.Instance.UserKey)));
				_hasSetFriendCode = true;
			}
		}
		/// <summary>
		/// The label text is written even when the request fails, but the label is visible only if
		/// result.Success is true.
		/// </summary>
		private void SetInviteCode()
		{
			FriendsController.GetInviteCode(result =>
			{
				inviteCodeText.SetOriginalText(Localization.Format(Localization.Key("loading_screen.social_your_invite_code"), Localization.Literal(result.InviteCode)));
				inviteCodeText.gameObject.SetActive(result.Success);
			});
		}
		/// <summary>
		/// Picks the logout or login caption from the cached flag and shows the switch-user button
		/// only while logged in.
		/// </summary>
		private void SetLoginLogout()
		{
			loginText.SetOriginalText(Localization.Format(Localization.Key((_loggedIn) ? "settings_logout" : "settings_login")));
			switchUserButton.gameObject.SetActive(_loggedIn);
		}

		#endregion
	}
}
