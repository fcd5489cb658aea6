/*
 * Warnings storage code can report: none, a full disk, or an access error when creating a
 * directory.
 */
namespace IXBERO.Storage
{
	public enum StorageWarning
	{
		None,
		DiskFull,
		CreateDirectoryUnauthorizedException
	}
}
