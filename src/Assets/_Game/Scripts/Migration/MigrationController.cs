/*
 * Brings the per-lifecycle storage dictionaries up to the newest data version by running numbered
 * migrators in ascending order. Each migrator is stored under the version it produces, and the
 * current version of each storage is kept inside that storage under one shared key. Migrate
 * advances every storage one version per step, and Serialize then stamps a version on storages
 * that have none. A brand-new database is left unversioned by Migrate and gets the latest version
 * from Serialize, which marks it as already fully migrated.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN.Migration
{
    public class MigrationController
    {
		private const string LogTag = "[MigrationController] ";

		private const string StorageMigrationVersionKey = "StorageMigrationVersion";

		private const int MaxBetweenLifecyclesVersion = 12; //We can't go to Between-lifecycles migration anymore if we want to delete controllers from the forever lifecycle!

		/// <summary>
		/// Must hold an entry for every lifecycle that any migrator lists, since lookups in Migrate
		/// index it directly.
		/// </summary>
		private readonly Dictionary<StorageLifecycle, Dictionary<string, object>> _storageDicts;

		/// <summary>
		/// Keys must run 1..Count with no gaps, because Migrate looks up key i + 1 for each i below
		/// Count.
		/// </summary>
		private Dictionary<int, IMigrator> migrators;


		public MigrationController(Dictionary<StorageLifecycle, Dictionary<string, object>> storageDicts)
        {
            migrators = new Dictionary<int, IMigrator>(){
                {1, new GameMigratorToVersion_1()},
                {2, new GameMigratorToVersion_2()},
                {3, new GameMigratorToVersion_3()},
                {4, new GameMigratorToVersion_4()},
                {5, new MigratorToVersion_5()},
                {6, new MigratorToVersion_6()},
                {7, new MigratorToVersion_7()},
                {8, new MigratorToVersion_8()},
                {9, new MigratorToVersion_9()},
                {10, new MigratorToVersion_10()},
                {11, new MigratorToVersion_11()},
                {MaxBetweenLifecyclesVersion, new MigratorToVersion_12()}
            };

			_storageDicts = storageDicts;
        }

        /// <summary>
        /// Equals the highest version only while the migrator keys are contiguous from 1.
        /// </summary>
        public int MigratorVersion
        {
            get { return migrators.Count; }

        }


		public void Migrate()
        {
			// Stays -1 unless at least one storage already has a version; it then holds the
			// version of the first such storage in iteration order.
			int earliestVersion = -1;
			List<StorageLifecycle> addedLifecycles = new List<StorageLifecycle>();

			foreach(KeyValuePair<StorageLifecycle, Dictionary<string, object>> pair in _storageDicts) {
                StorageLifecycle lifecycle = pair.Key;
                Dictionary<string, object> storage = pair.Value;

				int version = StorageHelpers.DictionaryField.Get<int>(storage, -1, StorageMigrationVersionKey);

				// A storage without a version key was created after the database; its start
				// version is set below.
				if(version == -1) {
					addedLifecycles.Add(lifecycle);
					continue;
				}

				if(earliestVersion == -1) {
					earliestVersion = version;
				}
			}

			if(earliestVersion == -1) {
				// New database, no need to migrate, just update the versions and serialize the data
				return;
			}

			// Lifecycles that existed after earlier migrators may be added after those migrators run (i. e. forever lifecycle deletion).
			// To be able to migrate new lifecycles properly, set their starting version to the one from a pre-existing lifecycle.
			foreach (StorageLifecycle lifecycle in addedLifecycles) {
				Debug.LogFormat ("{0} Setting newly added lifecycle {1} to version {2}.", LogTag, lifecycle, earliestVersion);
				var storage = _storageDicts [lifecycle];
				StorageHelpers.DictionaryField.Set<int> (storage, StorageMigrationVersionKey, earliestVersion);
			}

			// Use an index-based for loop for the migrators list to allow invoking migrators added in between
			for (int i = 0, iCount = migrators.Count; i < iCount; ++i) {
				bool isBetweenLifecyclesStep = true;
				// Example: a storage at version 9 is skipped while i is 0 to 8, then at i = 9
				// migrator 10 runs and the storage moves to 10.
				int nextVersion = i + 1;

				IMigrator migrator = migrators [nextVersion];
				var lifecyclesToMigrate = new Dictionary<StorageLifecycle, Dictionary<string, object>>();

				// A storage whose version is already above i has had this step, so it is skipped
				// and the cross-lifecycle step is suppressed for this version.
				foreach (StorageLifecycle lifecycle in migrator.ForLifecycles) {
					var storage = _storageDicts [lifecycle];
					int version = StorageHelpers.DictionaryField.Get<int>(storage, -1, StorageMigrationVersionKey);
					if(version > i) {
						isBetweenLifecyclesStep = false;
						continue;
					}

					Debug.LogFormat("{0} Migrating lifecycle {1} from version {2} to version {3}.", LogTag, lifecycle, i, nextVersion);
					migrator.Migrate(storage, lifecycle);

					lifecyclesToMigrate.Add(lifecycle, _storageDicts[lifecycle]);
				}

				// The cross-lifecycle step only runs when every listed lifecycle was migrated in
				// this pass, and never past version 12.
				if(isBetweenLifecyclesStep && nextVersion <= MaxBetweenLifecyclesVersion) {
					Debug.LogFormat("{0} Performing 'between lifecycles' step for storages from version {1} to version {2}.", LogTag, i, nextVersion);
					migrator.MigrateBetweenLifecycles(lifecyclesToMigrate);
				}

				// Bumps every storage still at or below i, including lifecycles this migrator does
				// not list, so all storages stay in step with the loop index.
				foreach(KeyValuePair<StorageLifecycle, Dictionary<string, object>> pair in _storageDicts) {
					Dictionary<string, object> storage = pair.Value;

					int version = StorageHelpers.DictionaryField.Get<int>(storage, -1, StorageMigrationVersionKey);
					if(version > i) {
						continue;
					}

					StorageHelpers.DictionaryField.Set<int>(storage, StorageMigrationVersionKey, nextVersion);
				}
			}
        }


        /// <summary>
        /// Intended to follow Migrate: storages that still lack a version, such as those in a new
        /// database, get the latest version so no migrator runs on them later.
        /// </summary>
        public void Serialize()
        {
			int version = migrators.Count;

			foreach(KeyValuePair<StorageLifecycle, Dictionary<string, object>> pair in _storageDicts) {
                StorageLifecycle lifecycle = pair.Key;
                Dictionary<string, object> storage = pair.Value;
				
				int currentVersion = StorageHelpers.DictionaryField.Get<int>(storage, -1, StorageMigrationVersionKey);
				if(currentVersion == -1) {
					Debug.LogFormat("{0} Setting the version of {1} to {2} for the first time.", LogTag, lifecycle, version);
					StorageHelpers.DictionaryField.Set<int>(storage, StorageMigrationVersionKey, version);
				}
			}
        }

        public void Delete()
        {
            
        }
    }
}
