using System.Collections.Generic;
using IXBERO.Storage;

namespace MELROREN.Migration
{
	/// <summary>
	/// An object that is capable of migrating older data to a proper format.
	/// </summary>
	public interface IMigrator
	{
		/// <summary>
		/// Migrate the data in the specified storage and lifecycle
		/// to whatever is the current format.
		/// </summary>
		/// <param name="storage">Storage.</param>
		/// <param name="lifecycle">Lifecycle.</param>
		void Migrate(Dictionary<string, object> storage, StorageLifecycle lifecycle);

		/// <summary>
		/// Migrates the between lifecycles where some of the data may reside in
		/// inappropriate places. For example, the legacy game storage had all its
		/// data in the impermanent persistent data. In order for a migrator to know
		/// that this is history data and needs to be moved to permanent persistant
		/// data, this method will be called first.
		/// </summary>
		/// <param name="lifecycles">Lifecycles.</param>
		void MigrateBetweenLifecycles(Dictionary<StorageLifecycle, Dictionary<string, object>> lifecycles);

		/// <summary>
		/// Gets the various StorageLifecycles for which this instance
		/// will perform migration.
		/// </summary>
		/// <value>For lifecycles.</value>
		IEnumerable<StorageLifecycle> ForLifecycles { get; }

		/// <summary>
		/// Why the migration is needed (helpful for debugging).
		/// </summary>
		/// <returns>The for migration.</returns>
		string ReasonForMigration();
	}
}
