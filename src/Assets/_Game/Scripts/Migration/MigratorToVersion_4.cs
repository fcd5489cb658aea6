/*
 * Copies the music, sound and notification settings from PlayerPrefs into a preferences section of
 * the Game lifecycle's storage. Each setting is read through a property that defaults to on when
 * it was never saved.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;

namespace MELROREN.Migration
{
    public class GameMigratorToVersion_4 : IMigrator
    {
        private const string MusicOnKey = "MusicOn";
        private const string SoundOnKey = "SoundOn";
        private const string NotificationsOnKey = "NotificationsOn";
        
        private const string GamePreferencesKey = "GamePreferences";
        
        private const string reason = "The settings have been modified from PlayerPrefs (Settings.cs) to storage (GamePreferences.cs). For that, we need to fetch all existing settings and put them in the storage.";

        public IEnumerable<StorageLifecycle> ForLifecycles {
            get {
                yield return StorageLifecycle.Game;
            }
        }

        public string ReasonForMigration() {
            return reason;
        }

        public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle) {
            if (lifecycle != StorageLifecycle.Game) {
                return;
            }

            // Reuses an existing preferences section if there is one, so only these three fields
            // are overwritten.
            var preferences = StorageHelpers.SubDictionary.GetOrCreate(storage, GamePreferencesKey);

            StorageHelpers.DictionaryField.Set(preferences, MusicOnKey, MusicOn);
            StorageHelpers.DictionaryField.Set(preferences, SoundOnKey, SoundOn);
            StorageHelpers.DictionaryField.Set(preferences, NotificationsOnKey, NotificationsOn);
        }

        public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles) {
            
        }

        #region Deserialization Model Settings

        /// <summary>
        /// A missing key means on; a stored 1 means on and any other stored number means off, for
        /// example 0 or 2 both read as false.
        /// </summary>
        private static bool MusicOn {
            get {
                if(!UnityEngine.PlayerPrefs.HasKey(MusicOnKey)) {
                    return true;
                }
                
                return UnityEngine.PlayerPrefs.GetInt(MusicOnKey) == 1;
            }
        }

        private static bool SoundOn {
            get {
                if(!UnityEngine.PlayerPrefs.HasKey(SoundOnKey)) {
                    return true;
                }
                
                return UnityEngine.PlayerPrefs.GetInt(SoundOnKey) == 1;
            }
        }

        private static bool NotificationsOn {
            get {
                if(!UnityEngine.PlayerPrefs.HasKey(NotificationsOnKey)) {
                    return true;
                }
                
                return UnityEngine.PlayerPrefs.GetInt(NotificationsOnKey) == 1;
            }
        }

        #endregion
    }
}
