using IXBERO.Storage;
using System.Collections.Generic;

namespace MELROREN.Migration
{
	/// <summary>
	/// A step whose changes are not known: its source is not part of this code, and nothing that the game reads
	/// needs it (the keys it reads fall back to defaults). It only moves the storage to the next version.
	/// </summary>
	public abstract class VersionOnlyMigrator : IMigrator
	{
		private const string reason = "The changes of this step are not known; it only moves the version on.";

		public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle) {}

		public IEnumerable<StorageLifecycle> ForLifecycles {
			get {
				yield return StorageLifecycle.Game;
			}
		}

		public string ReasonForMigration() {
			return reason;
		}

		public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles) {}
	}

	public class MigratorToVersion_5 : VersionOnlyMigrator {}

	public class MigratorToVersion_6 : VersionOnlyMigrator {}

	public class MigratorToVersion_7 : VersionOnlyMigrator {}

	public class MigratorToVersion_8 : VersionOnlyMigrator {}

	public class MigratorToVersion_9 : VersionOnlyMigrator {}

	public class MigratorToVersion_12 : VersionOnlyMigrator {}
}
