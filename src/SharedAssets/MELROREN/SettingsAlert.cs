/*
 * Settings alert that mirrors three game preferences in toggles. Awake copies the stored values
 * into the toggles and only then subscribes. Each toggle change writes straight back to
 * RootController's GamePreferences, and OnDestroy removes the same listeners.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MELROREN.UI
{
    public class SettingsAlert : Alert
    {
        [SerializeField] private Toggle musicToggle;
        [SerializeField] private Toggle soundfxToggle;
        [SerializeField] private Toggle notificationsToggle;

        [SerializeField] private TextMeshProUGUI version;

        protected override void Awake()
        {
            base.Awake();

            // The toggles are set before the listeners are added, so these initial changes do not
            // write the values back to the preferences.
            musicToggle.isOn = RootController.Instance.GamePreferences.MusicOn;
            soundfxToggle.isOn = RootController.Instance.GamePreferences.SoundOn;
            notificationsToggle.isOn = RootController.Instance.GamePreferences.NotificationsOn;

            musicToggle.onValueChanged.AddListener(OnMusicToggled);
            soundfxToggle.onValueChanged.AddListener(OnSoundToggled);
            notificationsToggle.onValueChanged.AddListener(OnNotificationsToggled);

            // The version shown is a fixed literal in this code, not a value read at runtime.
            version.SetOriginalText("game_version".Key().Format(Localization.Literal("1.4.12")));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Method groups produce equal delegates, so these calls remove exactly the listeners
            // added in Awake.
            musicToggle.onValueChanged.RemoveListener(OnMusicToggled);
            soundfxToggle.onValueChanged.RemoveListener(OnSoundToggled);
            notificationsToggle.onValueChanged.RemoveListener(OnNotificationsToggled);
        }

        private void OnMusicToggled(bool value)
        {
            RootController.Instance.GamePreferences.MusicOn = value;
        }

        private void OnSoundToggled(bool value)
        {
            RootController.Instance.GamePreferences.SoundOn = value;
        }

        private void OnNotificationsToggled(bool value)
        {
            RootController.Instance.GamePreferences.NotificationsOn = value;
        }
    }
}
