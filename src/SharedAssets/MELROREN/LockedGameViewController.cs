/*
 * Lock screen that shows why the game cannot be played, plus one action button. At Awake it reads
 * the reason from the current scene's data and sets the texts. The button then opens a feedback
 * e-mail for an ended beta, or the store page when an update is required.
 */
using MELROREN.GameSparks;
using MELROREN.SceneLoading;
using UnityEngine;
using TMPro;
using IXBERO.Localization;

namespace MELROREN.UI
{
    public class LockedGameViewController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI reasonText;

        [SerializeField] private GameObject actionButton;
        [SerializeField] private TextMeshProUGUI actionButtonText;

        private LockReason _reason;

        private void Awake()
        {
            var sceneData = Loader.CurrentSceneData as LockedGameSceneData;
            // When the scene data is missing or of another type, the screen falls back to
            // requiring an update.
            SetReason(sceneData != null ? sceneData.Reason : LockReason.NewVersionAvailable);
        }

        public void SetReason(LockReason reason)
        {
            _reason = reason;

            // Any reason other than these two leaves the texts and button as the scene set them,
            // and the action button then does nothing.
            switch (_reason)
            {
                case LockReason.BetaEnded:
                    BetaEnded();
                    break;
                case LockReason.NewVersionAvailable:
                    NewVersionAvailable();
                    break;
            }
        }

        public void OnActionButtonClicked()
        {
            switch (_reason)
            {
                case LockReason.BetaEnded:
                    // Hands a mailto link to the system, which normally opens the default mail
                    // client.
                    Application.OpenURL("mailto:betatest@studio.example");
                    break;
                case LockReason.NewVersionAvailable:
                    Application.OpenURL(Constants.AppStoreURL);
                    break;
            }
        }

        private void BetaEnded()
        {
            reasonText.SetOriginalText("CALROFEN_GAME_LOCKED".Key().Format(SharedKeys.GetFullTitle()));
            actionButtonText.SetOriginalText("CALROFEN_SEND_FEEDBACK".Key());
            actionButton.SetActive(true);
        }

        private void NewVersionAvailable()
        {
            reasonText.SetOriginalText("update_required".Key());
            actionButtonText.SetOriginalText("update_imperative_verb".Key());
            actionButton.SetActive(true);
        }
    }
}
