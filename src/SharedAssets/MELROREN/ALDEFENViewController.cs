/*
 * Social view that, on start, writes the player's friend code (the web client's user key) into a
 * localized line. Its handlers pass fixed web pages to the operating system through
 * Application.OpenURL, except the newsletter handler, which opens an in-game alert.
 */
using Facebook.Unity;
using IXBERO.Localization;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MELROREN.Webservice;

namespace MELROREN.UI
{
    public class ALDEFENViewController : ViewController
    {
        [SerializeField] private TextMeshProUGUI friendcodeText = null;
        public override ViewType Type { get { return ViewType.ALDEFEN; } }

        protected override void Start()
        {
            base.Start();
            // The user key is wrapped as a literal so it goes into the localized sentence verbatim
            // rather than being looked up as a key; the serialized text field must be assigned, or
            // this line throws.
            friendcodeText.SetOriginalText("loading_screen.social_your_friendcode".Key().Format(Localization.Literal(MonoBehaviourSingleton<WebClient>.Instance.UserKey)));
        }

        public void OpenObneVexWebsite()
        {
            Application.OpenURL("https://www.studio.example/");
        }

        public void OpenObneVexForum()
        {
            Application.OpenURL("https://forums.studio.example/forum/games/card-games");
        }

        public void OpenNewsletterSubscription()
        {
            // Unlike the other handlers, this one stays inside the app and shows the newsletter
            // sign-up alert.
            IXBERO.AlertSystem.AlertController.Instance.Show<ALDEFENNewsletterRegisterAlert>();
        }

        public void OpenObneVexFacebook()
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudioGames/");
        }

        public void OpenGameFacebook()
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudioCardGames/");
        }

        public void OpenGameTwitter()
        {
            Application.OpenURL("https://twitter.com/examplestudio");
        }

        public void OpenGameYoutube()
        {
            Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/");
        }

        public void OpenGameInstagram()
        {
            Application.OpenURL("https://www.instagram.com/examplestudiocardgames/");
        }
    }
}
