/*
 * Keeps the player's music, sound and notification toggles and the last selected tab index for
 * each tab view path. It raises PreferenceChangedEvent with the affected key whenever one of them
 * actually changes. Values are loaded once in the constructor from a key-value dictionary, with
 * toggles defaulting to on and the tab map to empty. Serialize builds a fresh dictionary holding
 * the current values, and the music and sound setters also write their value to Unity PlayerPrefs
 * as 1 or 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN.Controller
{
    //Wrapper class is necessary for the PreferenceChangedEventHandler
    public class GamePreferences
    {
        public event PreferenceChangedEventHandler PreferenceChangedEvent;

        public delegate void PreferenceChangedEventHandler(string prefKey);
        private void FirePreferenceChangedEvent(string key)
        {
            // Invoking the event with no subscribers would throw a NullReferenceException, hence
            // the check.
            if (PreferenceChangedEvent != null)
                PreferenceChangedEvent(key);
        }

        public const string MusicOnKey = "MusicOn", SoundOnKey = "SoundOn", NotificationsOnKey = "NotificationsOn";
        private const string LastSelectedTabIndicesKey = "LastSelectedTabIndices";
        
        private bool _music, _sound, _notifications;
        private Dictionary<string, int> _lastSelectedTabs;

        public bool MusicOn
        {
            get { return _music; }
            set
            {
                Set(ref _music, value, MusicOnKey);
                // This write sits outside Set, so PlayerPrefs is written on every assignment, even
                // when the value is unchanged and no event fires.
                PlayerPrefs.SetInt(MusicOnKey, value ? 1 : 0);
            }
        }

        public bool SoundOn
        {
            get { return _sound; }
            set
            {
                Set(ref _sound, value, SoundOnKey);
                PlayerPrefs.SetInt(SoundOnKey, value ? 1 : 0);
            }
        }

        public bool NotificationsOn
        {
            get { return _notifications; }
            // Unlike music and sound, this setter only updates the in-memory value, which is
            // persisted through Serialize.
            set { Set(ref _notifications, value, NotificationsOnKey); }
        }

        public GamePreferences(Dictionary<string, object> storage)
        {
            Deserialize(storage);
        }

        public int GetLastSelectedTab(string tabViewPath)
        {
            // -1 marks a tab view with no recorded selection.
            if (_lastSelectedTabs.ContainsKey(tabViewPath))
                return _lastSelectedTabs[tabViewPath];
            else
                return -1;
        }

        public void SetLastSelectedTab(string tabViewPath, int index)
        {
            // Writes and fires only when the path is new or the index differs: with 2 stored,
            // setting 2 does nothing, while setting 3 stores 3 and fires.
            if (_lastSelectedTabs.ContainsKey(tabViewPath))
            {
                int oldIndex = _lastSelectedTabs[tabViewPath];
                if (oldIndex != index)
                    WriteLastSelectedTab(tabViewPath, index);
            }
            else
            {
                WriteLastSelectedTab(tabViewPath, index);
            }
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            _music = StorageHelpers.DictionaryField.Get<bool>(storage, true, MusicOnKey);
            _sound = StorageHelpers.DictionaryField.Get<bool>(storage, true, SoundOnKey);
            _notifications = StorageHelpers.DictionaryField.Get<bool>(storage, true, NotificationsOnKey);
            // Missing keys give true for each toggle, so a fresh save starts with music, sound and
            // notifications on.
            _lastSelectedTabs = StorageHelpers.SubDictionary.Get<int>(storage, new Dictionary<string, int>(), LastSelectedTabIndicesKey);
        }

        public Dictionary<string, object> Serialize()
        {
            // A new dictionary is built each time, so keys not written here are not carried over
            // from the loaded storage.
            Dictionary<string, object> storage = new Dictionary<string, object>();

            StorageHelpers.DictionaryField.Set(storage, MusicOnKey, _music);
            StorageHelpers.DictionaryField.Set(storage, SoundOnKey, _sound);
            StorageHelpers.DictionaryField.Set(storage, NotificationsOnKey, _notifications);
            StorageHelpers.SubDictionary.Set(storage, LastSelectedTabIndicesKey, _lastSelectedTabs);

            return storage;
        }

        public void Delete()
        {
        }

        private void Set(ref bool variable, bool value, string key)
        {
            // Comparing first keeps the event from firing when a setter assigns the same value.
            if (variable != value)
            {
                variable = value;
                FirePreferenceChangedEvent(key);
            }
        }

        private void Set(ref int variable, int value, string key)
        {
            if (variable != value)
            {
                variable = value;
                FirePreferenceChangedEvent(key);
            }
        }

        private void WriteLastSelectedTab(string tabViewPath, int index)
        {
            _lastSelectedTabs[tabViewPath] = index;
            // The event carries the tab view path itself rather than a preference key, so
            // listeners see that path as the changed key.
            FirePreferenceChangedEvent(tabViewPath);
        }
    }
}
