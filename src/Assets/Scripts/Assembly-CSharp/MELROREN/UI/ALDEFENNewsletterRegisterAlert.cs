/*
 * Collects a name and email for a newsletter signup. An empty name or a badly formed address gets
 * an OK alert and goes no further. The canvas group stays disabled while the web request is
 * pending. A SUCCESS reply shows a thank-you whose OK closes both alerts, and any other reply
 * shows an error and logs it.
 */
using System.Text.RegularExpressions;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Webservice;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class ALDEFENNewsletterRegisterAlert : Alert
	{
		private const string EmailPattern = @".+@.+\..+";

		[SerializeField] private InputField username;
		[SerializeField] private InputField email;

		protected override void OnEnable()
		{
			base.OnEnable ();

			// Reset each time the alert opens, because a send leaves it disabled until the reply
			// callback runs.
			CanvasGroup.interactable = true;
		}

		public void OnSendClicked()
		{
			if (string.IsNullOrEmpty (username.text))
			{
				AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(Localization.Key("register_newsletter_name_missing")));
				return;
			}

			if (!IsValidEmail(email.text))
			{
				AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(Localization.Key("register_newsletter_emailaddress_invalid")));
				return;
			}

			CanvasGroup.interactable = false;

			MonoBehaviourSingleton<WebClient>.Instance.SubscribeNewsletter (username.text, email.text, (result) =>
				{
					CanvasGroup.interactable = true;

					if (result.Response == "SUCCESS")
					{
						AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert (
							Localization.Key ("thank_you"),
							() =>
							{
								alert.Hide();
								Hide();
							}));
					}
					else
					{
						AlertController.Instance.Show<GenericAlert>(alert => alert.LookLikeOkAlert(
							Localization.Key("ALDEFEN_ERROR"), () => alert.Hide()));
						Debug.LogErrorFormat("Couldn't register for the newsletter ({0})\nResponse: {1}", email.text, result.Response);
					}
				});
		}

		public bool IsValidEmail(string email)
		{
			if (string.IsNullOrEmpty (email))
			{
				return false;
			}

			return Regex.IsMatch(email, EmailPattern, RegexOptions.IgnoreCase);
		}
	}
}
