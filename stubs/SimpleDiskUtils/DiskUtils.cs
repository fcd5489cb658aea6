// Stand-in for the SimpleDiskUtils asset (DiskUtils): the free space, in MB, of the real disk that holds
// Application.persistentDataPath (or the current folder while that does not exist yet).
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
	public static class DiskUtils
	{
		public static int CheckAvailableSpace()
		{
			string path = Directory.Exists(Application.persistentDataPath) ? Application.persistentDataPath : Directory.GetCurrentDirectory();
			return (int)(new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace / (1024 * 1024));
		}
	}
}
