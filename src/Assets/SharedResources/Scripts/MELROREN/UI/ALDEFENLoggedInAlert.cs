/*
 * Confirms the signed-in display name and, on continue or on hide, makes the authenticator's
 * current username the active player before deciding how to proceed. If no local save exists for
 * that user, it fetches cloud-save metadata and either calls OverwriteLocalWithRemote when remote
 * sync data exists or loads the "Restart" scene. With a local save it loads "Restart" directly.
 */
using GameSparks;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.SceneLoading;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class ALDEFENLoggedInAlert : Alert
    {
        [SerializeField] private TMPro.TextMeshProUGUI loggedInAsText;
        [SerializeField] private Button continueButton;

        private GameSparksAuthenticator Authenticator => RootController.Instance.GameSparksControllerForever.Authenticator;
        private MELRORENGameSparksCloudSaveController CloudSaveController =>
            RootController.Instance.GameSparksControllerGame.CloudSaveController;

        protected override void OnEnable()
        {
            base.OnEnable();
            loggedInAsText.SetOriginalText(
                Localization.Format(
                    Localization.Key("CALROFEN_LOGGED_IN_AS"),
                    Localization.Colored(Color.white, Localization.Literal(Authenticator.DisplayName))),
                adaptSizeFirst: true,
                forceUpdate: true);
            // Hiding the alert runs the same continue path as the button.
            AddOnHiddenEvent(alert =>
            {
                OnContinueClicked();
            });
        }

        public void OnContinueClicked()
        {
            // Disabled first, so the button cannot start a second pass while the metadata fetch is
            // pending.
            continueButton.interactable = false;
            RootController.Instance.ChangePlayer(Authenticator.CurrentUsername);
            if (!RootController.Instance.HasSaveGameFor(Authenticator.CurrentUsername))
            {
                CloudSaveController.FetchCloudSaveMetaData((meta, conflict) =>
                {
                    if (meta.HasSyncData)
                    {
                        CloudSaveController.OverwriteLocalWithRemote();
                    }
                    else
                    {
                        RegularLoader.LoadScene("Restart");
                    }
                });
            }
            else
            {
                RegularLoader.LoadScene("Restart");
            }
        }
    }
}
