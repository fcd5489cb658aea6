using System;
using System.IO;
using Xunit;

namespace Melroren.Tests
{
	// Tests that drive the Unity stand-in share its static state: they run one at a time, with the data folder in a temp folder.
	[CollectionDefinition("Engine")]
	public class EngineCollection : ICollectionFixture<EngineCollection.DataFolder>
	{
		public class DataFolder : IDisposable
		{
			/// <summary>
			/// A new GUID for each run keeps separate test runs from sharing or deleting each
			/// other's data.
			/// </summary>
			readonly string _path = Path.Combine(Path.GetTempPath(), "melroren-tests-" + Guid.NewGuid());

			public DataFolder()
			{
				Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", _path);
			}

			public void Dispose()
			{
				// The variable is cleared before the folder is deleted, so nothing later reads a
				// path that no longer exists.
				Environment.SetEnvironmentVariable("MELROREN_DATA_PATH", null);
				// The folder only exists if something wrote data during the run.
				if (Directory.Exists(_path))
				{
					Directory.Delete(_path, true);
				}
			}
		}
	}
}
