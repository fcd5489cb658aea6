/*
 * Moves the Game lifecycle's custom-properties data from the storage root into a named child of
 * the properties-manager section, so that section can hold several sets of overridden properties.
 * Other lifecycles are left unchanged.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Model;

namespace MELROREN.Migration
{
    public class MigratorToVersion_10 : IMigrator
    {
		private const string CustomPropertiesKey = "CustomProperties";
		private const string PropertiesManagerKey = "PropertiesManager";
		private const string EdwinServerPropertiesName = "sparksoc";

		private const string reason = "Next to the CustomPropertiesManager with overridden server properties from the EdwinServer we now"
							+ " have a second CustomPropertiesManager with overridden properties from GameSparks. This led to a refactor"
							+ " in the CombinedPropertiesManager, which now accepts an arbitrary number of CustomPropertiesManagers."
							+ " Consequently, the storage of the CustomPropertiesManager has been moved from the root to a child of the"
							+ " CombinedPropertiesManager, so we can support multiple serialized overridden properties.";

        public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle)
		{
			if(lifecycle != StorageLifecycle.Game) {
				return;
			}

			// The section is read, or created if absent, before it is removed from the root, so
			// the data survives the removal and is re-attached below.
			var customPropertiesStorage = StorageHelpers.SubDictionary.GetOrCreate(storage, CustomPropertiesKey);
			storage.Remove(CustomPropertiesKey);

			var propertiesManagerStorage = StorageHelpers.SubDictionary.GetOrCreate(storage, PropertiesManagerKey);
			// Add takes a key that should still be absent, since this runs only once, when the
			// storage moves from version 9 to 10.
			propertiesManagerStorage.Add(EdwinServerPropertiesName, customPropertiesStorage);
		}

        public IEnumerable<StorageLifecycle> ForLifecycles {
			get {
				yield return StorageLifecycle.Game;
			}
		}

        public string ReasonForMigration() {
			return reason;
		}

        public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles) {
			
        }

    }
}
