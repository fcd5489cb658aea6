/*
 * Shows the signed-in player's display name and lets them log out. Logging out disables the
 * button, syncs the cloud save and then logs out. Once the logged-out event fires, it switches the
 * player to the current username and loads the Restart scene.
 */
using GameSparks;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.SceneLoading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class ALDEFENLogoutAlert : Alert
	{
		[SerializeField] private TextMeshProUGUI loggedInAsText;

		[SerializeField] private Button logoutButton;

		private GameSparksAuthenticator _auth;

		protected override void OnEnable()
		{
			base.OnEnable ();

			_auth = RootController.Instance.GameSparksControllerForever.Authenticator;

			loggedInAsText.SetOriginalText (Localization.Format (
				Localization.Key ("CALROFEN_LOGGED_IN_AS"),
				Localization.Colored (Color.white, Localization.Literal (_auth.DisplayName))));
		}

		public void OnLogoutClicked()
		{
			Logout ();
			Hide ();
		}

		private void Logout()
		{
			logoutButton.interactable = false;

			RootController.Instance.GameSparksControllerGame.CloudSaveController.SynchronizeCloudSaveBeforeCallback (() => _auth.Logout ());

			// Declared as null first so the lambda can refer to itself when it unsubscribes. This
			// makes the handler run on one logout event only.
			System.Action loadRestartScene = null;
			loadRestartScene = () =>
			{
				_auth.LoggedOutEvent -= loadRestartScene;
				RootController.Instance.ChangePlayer (_auth.CurrentUsername);
				RegularLoader.LoadScene ("Restart");
			};

			_auth.LoggedOutEvent += loadRestartScene;
		}
	}
}
