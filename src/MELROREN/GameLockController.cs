/*
 * Decides whether a game version is locked for install, by comparing the current UTC time with
 * per-version lock dates from GameProperties and remembering the versions already found locked.
 * The constructor loads that list from the storage dictionary, and Serialize writes it back under
 * the same key.
 */
using System;
using System.Collections.Generic;
using MELROREN.Properties;
using MELROREN.Utilities;

namespace MELROREN.Controller
{
    public class GameLockController : IController
    {
        private const string LockedVersionsKey = "LockedVersions";

        private GameProperties _properties;
        private List<string> _lockedVersions;

        public GameLockController(Dictionary<string, object> storage)
        {
            Deserialize(storage);
            _properties = new GameProperties();
        }

        public void Delete() { }

        public bool IsInstallLocked()
        {
            return IsInstallLocked("1.4.12"); 
        }
        
        /// <summary>
        /// A remembered lock holds only while the version still has an entry in VersionLockDates.
        /// Removing that entry makes both checks fail and unlocks the version, while moving its
        /// date later does not. A version is added only when the first check failed, so this method
        /// adds no duplicates.
        /// </summary>
        public bool IsInstallLocked(string version)
        {
            if (_lockedVersions.Contains(version) && StillInProperties(version))
            {
                return true;
            }
            
            if (ShouldLock(version, DateTime.UtcNow))
            {
                _lockedVersions.Add(version);
                return true;
            }

            return false;
        }

        private bool ShouldLock(string version, DateTime atUTCTime)
        {
            var versionsToLockDate = _properties.VersionLockDates;
            if (!versionsToLockDate.ContainsKey(version))
            {
                return false;
            }

            DateTime lockDate = versionsToLockDate[version];
            return atUTCTime >= lockDate;
        }
        
        private bool StillInProperties(string version)
        {
            return _properties.VersionLockDates.ContainsKey(version);
        }
        
        private void Deserialize(Dictionary<string, object> storage)
        {
            _lockedVersions = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, LockedVersionsKey);
        }

        public Dictionary<string, object> Serialize()
        {
            var result = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(result, LockedVersionsKey, StorageHelpers.SubList<string>.ToStorage(_lockedVersions));
            return result;
        }
    }
}
