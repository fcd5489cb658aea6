/*
 * Login popup that signs the player in or, when a session already exists, switches to another
 * account through the shared authenticator. On enable it caches the authenticator, locks every
 * input and shows the register area only when nobody is logged in. It then waits for the
 * cloud-save sync before filling in the last username and unlocking the form. Login and switch
 * both lock the form until the authenticator calls back. Success closes this alert and opens the
 * logged-in alert; failure shows a localized OK popup for the error kind and unlocks.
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
	public class ALDEFENLoginAlert :  Alert
	{
		[SerializeField] private InputField usernameField;
		[SerializeField] private InputField passwordField;

		[SerializeField] private Button loginButton;
		[SerializeField] private Button registerButton;

		[SerializeField] private GameObject registerRoot;

		private GameSparksAuthenticator _auth;
		private GameSparksAuthenticator Authenticator => RootController.Instance.GameSparksControllerForever.Authenticator;

		protected override void OnEnable()
		{
			base.OnEnable ();

			_auth = RootController.Instance.GameSparksControllerForever.Authenticator;

			// The form stays locked until the cloud-save sync callback runs SetVisuals, so nothing
			// can be submitted before the save is synchronized.
			DeactivateInput ();

			registerRoot.SetActive(!Authenticator.IsLoggedIn);

			RootController.Instance.GameSparksControllerGame.CloudSaveController.SynchronizeCloudSaveBeforeCallback (
				() =>
				{
					SetVisuals ();
				});
		}

		public void OnLoginClicked()
		{
			// With a session already open, the entered credentials replace it instead of starting
			// a fresh login.
			if (_auth.IsLoggedIn)
			{
				SwitchUser ();
			}
			else
			{
				Login ();
			}
		}

		public void OnRegisterClicked()
		{
			Hide ();
			AlertController.Instance.Show<ALDEFENRegisterAlert> ();
		}

		public void OnInputChanged()
		{
			// Runs on each field change and from ActivateInput, so the button is enabled only
			// while both fields reach their minimum lengths.
			loginButton.interactable = usernameField.text.Length >= Constants.MinimalUsernameLength && passwordField.text.Length >= Constants.MinimalPasswordLength;
		}

		private void ActivateInput()
		{
			usernameField.interactable = true;
			passwordField.interactable = true;
			loginButton.interactable = true;
			registerButton.interactable = true;

			// Unlocking sets the login button to true, so the length rule is applied again to turn
			// it back off for short input.
			OnInputChanged ();
		}

		private void DeactivateInput()
		{
			usernameField.interactable = false;
			passwordField.interactable = false;
			loginButton.interactable = false;
			registerButton.interactable = false;
		}

		private void Login()
		{
			DeactivateInput ();
			_auth.Login (usernameField.text, passwordField.text, LoginCallback);
		}

		private void SwitchUser()
		{
			DeactivateInput ();
			_auth.SwitchUser (usernameField.text, passwordField.text, LoginCallback);
		}

		private void LoginCallback(GameSparksControllerBase.Result result)
		{
			// The callback can arrive after this alert's object is destroyed; Unity's overloaded
			// == treats a destroyed object as null, so this returns before touching its UI fields.
			if (this == null)
			{
				return;
			}

			if (result.Success)
			{
				Hide ();
				ActivateInput ();
				AlertController.Instance.Show<ALDEFENLoggedInAlert> ();
			}
			else
			{
				ShowErrorPopup (result.Error);
				ActivateInput ();
			}
		}

		private void SetVisuals()
		{
			ActivateInput ();

			usernameField.text = _auth.LastUsername;

			// Only the username is prefilled from the last login; the password is cleared on every
			// enable.
			passwordField.text = string.Empty;
		}

		private void ShowErrorPopup(GSError error)
		{
			// NoConnection and Other share the general error text; any value not listed falls back
			// to the register error key.
			switch (error)
			{
				case GSError.NoConnection:
				case GSError.Other:
					AlertController.Instance.Show<GenericAlert> (
						alert => alert.LookLikeOkAlert(Localization.Key("quanotro.general_error")));
					break;
				case GSError.UsernameTaken:
					AlertController.Instance.Show<GenericAlert> (
						alert => alert.LookLikeOkAlert(Localization.Key("quanotro.create.duplicate_playername")));
					break;
				case GSError.InvalidUserOrPassword:
					AlertController.Instance.Show<GenericAlert> (
						alert =>alert.LookLikeOkAlert(Localization.Key("ALDEFEN_INVALID_USERNAME_OR_PASSWORD")));
					break;
				default:
					AlertController.Instance.Show<GenericAlert> (
						alert => alert.LookLikeOkAlert(Localization.Key("REGISTER_ERROR")));
					break;
			}
		}
	}
}
