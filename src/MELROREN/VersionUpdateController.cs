using System.Collections.Generic;
using IXBERO.Storage;
using MELROREN.Migration;

namespace MELROREN.Controller
{
    /// <summary>
    /// Whether this version of the game must be updated before it can go on: the save on the device was written by a newer
    /// version (e.g. one restored from the cloud), whose storage migration version is above the last one this version knows.
    /// </summary>
    public class VersionUpdateController : IController
    {
        private const string StorageMigrationVersionKey = "StorageMigrationVersion";

        public VersionUpdateController(Dictionary<StorageLifecycle, Dictionary<string, object>> storage, MigrationController migrationController)
        {
            foreach (var lifecycleStorage in storage.Values)
            {
                if (StorageHelpers.DictionaryField.Get(lifecycleStorage, -1, StorageMigrationVersionKey) > migrationController.MigratorVersion)
                {
                    UpdateRequired = true;
                }
            }
        }

        public bool UpdateRequired { get; private set; }

        public void Delete() { }
    }
}
