/*
 * Lets the player type a friend code, submits it through the friends controller, and reports the
 * result in a second, generic alert. OnFriendCodeChanged enables the add button only for codes of
 * usable length. OnAddButtonClicked sets a busy flag and locks the alert's canvas group while the
 * request is out. The result callback unlocks them when a follow-up alert hides. SuccessfullyAdded
 * is reset on each enable and set only on a successful add, so callers can read it after this
 * alert hides.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;
using GameSparks;

namespace MELROREN.UI
{
    public class ALDEFENAddFriendAlert : Alert
    {
        private const int MinimumRequiredFriendCodeLength = 3;

        [SerializeField] private InputField friendCode;
        [SerializeField] private Button addButton;

        /// <summary>
        /// Set for the span of one AddFriend request, so repeated clicks are dropped until its
        /// callback runs.
        /// </summary>
        private bool isCommunicating;

        public bool SuccessfullyAdded { get; private set; }

        protected override void OnEnable() {
            base.OnEnable();

            // Syncs the button with whatever text the field still holds when the alert reopens.
            OnFriendCodeChanged();
            SuccessfullyAdded = false;
        }
        
        public void OnFriendCodeChanged()
        {
            string friendCodeText = friendCode.text;
            // Example: "ab" leaves the button disabled and "abc" enables it; the null-or-empty
            // check also covers an empty field.
            addButton.interactable = !(string.IsNullOrEmpty(friendCodeText) || friendCodeText.Length < MinimumRequiredFriendCodeLength);
        }

        public void OnAddButtonClicked()
        {
            if (isCommunicating) {
                return;
            }
            isCommunicating = true;
            CanvasGroup.interactable = false;

            RootController.Instance.GameSparksControllerForever.FriendsController.AddFriend(friendCode.text, result =>
            {
                isCommunicating = false;

                if (result.Success) {
                    SuccessfullyAdded = true;
                    AlertController.Instance.Show<GenericAlert>(
                        alert =>
                        {
                            alert.LookLikeOkAlert(
                                Localization.Format(
                                    Localization.Key("sspmenu.friend_request.succeeded"),
                                    Localization.Literal(result.FriendName)), () =>
                                    {
                                        alert.Hide();
                                        Hide();
                                    });
                            // Registered on this alert, not on the confirmation, so the canvas
                            // group is re-enabled and the code cleared when the OK handler above
                            // hides this alert.
                            AddOnHiddenEvent(hiddenAlert =>
                            {
                                CanvasGroup.interactable = true;
                                friendCode.text = string.Empty;
                            });
                        }, null);
                }
                else
                {
                    Localization.RawString error = null;
                    if(result.Error == GSError.NoConnection) {
                        error = Localization.Key("quanotro.general_error");
                    }
                    else if(result.Error == GSError.InvalidFriendCode) {
                        error = Localization.Key("sspmenu.friend_request.invalid_invite_code");
                    }
                    else {
                        error = Localization.Key("ALDEFEN_ERROR");
                    }

                    AlertController.Instance.Show<GenericAlert>(
                        alert =>
                        {
                            alert.LookLikeOkAlert(
                                error, null);
                            // On failure the typed code is kept, so the player can correct it once
                            // the error alert hides and input is re-enabled.
                            alert.AddOnHiddenEvent(hiddenAlert =>
                            {
                                CanvasGroup.interactable = true;
                            });
                        }, null);
                }
            });
        }
    }
}
