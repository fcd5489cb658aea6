/*
 * Version 1 migrator for the Game lifecycle; it changes no data and only gives the version chain a
 * first step.
 */
using IXBERO.Storage;
using System.Collections.Generic;

namespace MELROREN.Migration
{
    public class GameMigratorToVersion_1 : IMigrator
    {
		private const string reason = "In order to initialize the whole migration we need at least one version.";

		/// <summary>
		/// Intentionally empty: running it only moves the Game storage's version from 0 to 1.
		/// </summary>
		public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle) {}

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
