/*
 * A migration step that applies only to the Game lifecycle, as ForLifecycles yields; both migrate
 * methods change nothing in the storage they are given, and ReasonForMigration returns the
 * constant text.
 */
using IXBERO.Storage;
using System.Collections.Generic;

namespace MELROREN.Migration
{
    public class MigratorToVersion_12 : IMigrator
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
}
