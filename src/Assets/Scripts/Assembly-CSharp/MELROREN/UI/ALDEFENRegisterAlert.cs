/*
 * Registration popup that creates an account through the shared authenticator. Start caches the
 * authenticator, unlocks the form and builds the terms text with a colored terms phrase. The
 * register button is enabled only when both fields are long enough and the terms toggle is on.
 * Submitting locks the form until the callback runs. Success closes this alert and opens the join
 * alert, failure shows a localized popup, and both paths unlock the form.
 */
using GameSparks;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class ALDEFENRegisterAlert : Alert
	{
		[SerializeField] private InputField usernameField;
		[SerializeField] private InputField passwordField;
		[SerializeField] private Button registerButton;
		[SerializeField] private Toggle toggleTermsOfService;
		[SerializeField] private TextMeshProUGUI termsOfService;

		private GameSparksAuthenticator _auth;

		protected override void Start()
		{
			base.Start ();

			_auth = RootController.Instance.GameSparksControllerForever.Authenticator;

			ActivateInput ();

			OnInputChanged ();

			// The colored terms phrase is inserted into the localized format string; the color is
			// RGBA with components in the 0 to 1 range.
			termsOfService.SetOriginalText (Localization.Format (Localization.Key ("quanotro.register.haveReadFormat"),
				Localization.Colored (new Color (0.424f, 0.686f, 0.882f, 1f), Localization.Key ("QUANOTRO_REGISTER_TERMSOFSERVICE"))));
		}

		public void OnRegisterClicked()
		{
			DeactivateInput ();

			// The entered username is passed as both of the first two arguments.
			_auth.Register (usernameField.text, usernameField.text, passwordField.text, (result) =>
				{
					// Guards against the callback running after this alert's object has been
					// destroyed, using Unity's null check for destroyed objects.
					if (this == null)
					{
						return;
					}

					if (result.Success)
					{
						Hide ();
						AlertController.Instance.Show<ALDEFENJoinAlert> ();

						ActivateInput ();
					}
					else
					{
						ShowErrorPopup (result.Error);

						// ActivateInput re-runs OnInputChanged, so the register button again
						// follows the current fields and toggle.
						ActivateInput ();
					}
				});
		}

		public void OnTOSClicked()
		{
			// Opens the terms page through the platform's URL handler.
			Application.OpenURL ("https://www.obnevex.net/terms-of-service/");
		}

		public void OnInputChanged()
		{
			// All three conditions must hold at once, so unticking the toggle disables
			// registration even with valid credentials.
			registerButton.interactable = usernameField.text.Length >= Constants.MinimalUsernameLength 
				&& passwordField.text.Length >= Constants.MinimalPasswordLength 
				&& toggleTermsOfService.isOn;
		}

		private void ActivateInput()
		{
			usernameField.interactable = true;
			passwordField.interactable = true;
			registerButton.interactable = true;
			toggleTermsOfService.interactable = true;

			OnInputChanged ();
		}

		private void DeactivateInput()
		{
			usernameField.interactable = false;
			passwordField.interactable = false;
			registerButton.interactable = false;
			toggleTermsOfService.interactable = false;
		}

		private void ShowErrorPopup(GSError error)
		{
			// NoConnection and Other share the general error text; any other unlisted error uses
			// the register error key.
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
