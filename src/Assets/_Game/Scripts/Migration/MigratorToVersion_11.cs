/*
 * Deletes three controller entries from the Forever lifecycle, whose data now lives only in the
 * Game lifecycle. Its cross-lifecycle step is empty; the controller still invokes it for version
 * 11 because the limit there is 12.
 */
using IXBERO.Storage;
using System.Collections.Generic;
using MELROREN.Controller;

namespace MELROREN.Migration
{
    public class MigratorToVersion_11 : IMigrator
    {
        private const string CloudSaveControllerKey = "CloudSaveController";
        private const string TournamentControllerKey = "TournamentController";
        private const string CampaignBattleEventsToSendKey = "CampaignBattleEventsToSend";
		private const string reason = "We have separated the MELRORENGameSparksController into two classes:\n"
									+ "\t\tone that stores its data in the forever lifecycle and another that stores its data in the game lifecycle.\n"
									+ "\t\tWe want to delete the controllers from Forever so we don't have any unused data there.\n"
									+ "\t\tWARNING: We do NOT want to use MigrateBetweenLifecycles from this point onward.";

        public IEnumerable<StorageLifecycle> ForLifecycles
        {
			get {
				yield return StorageLifecycle.Forever;
			}
        }

        public string ReasonForMigration()
        {
            return reason;
        }

        public void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle) {
			// Removing a key that is absent leaves the dictionary unchanged, so storages without
			// these entries pass through.
			if(lifecycle == StorageLifecycle.Forever) { // only the forever lifecycle still holds these controllers
				storage.Remove (CloudSaveControllerKey);
				storage.Remove (TournamentControllerKey);
				storage.Remove (CampaignBattleEventsToSendKey);
			}
        }

        public void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles)
        {
   
        }
    }
}
