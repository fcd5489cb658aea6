/*
 * Greets the signed-in player by display name when shown. When hidden, it switches the active
 * player to the authenticator's current username and then migrates player storage to that same
 * name.
 */
using GameSparks;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN.UI
{
    public class ALDEFENJoinAlert : Alert
    {
        [SerializeField] private TMPro.TextMeshProUGUI loggedInAsText;

        private GameSparksAuthenticator _auth;

        private GameSparksAuthenticator Authenticator => RootController.Instance.GameSparksControllerForever.Authenticator;

        protected override void OnEnable()
        {
            base.OnEnable();

            _auth = RootController.Instance.GameSparksControllerForever.Authenticator;
            // Builds two lines: the hello text with the display name coloured white, then the
            // title key.
            loggedInAsText.SetOriginalText(Localization.Format(Localization.Literal("{0}\n{1}"),
                    Localization.Format(
                        Localization.Key("quanotro.hello.name"),
                        Localization.Colored(Color.white, Localization.Literal(_auth.DisplayName))),
                    Localization.Key("sspmenu.newsmessage1_title")),
                adaptSizeFirst: true,
                forceUpdate: true);

            AddOnHiddenEvent(onHidden);
        }

        private void onHidden(Alert alert) {
            RootController.Instance.ChangePlayer(Authenticator.CurrentUsername);
            RootController.Instance.MigratePlayerStorageTo(Authenticator.CurrentUsername);
        }
    }
}
