using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;
using MELROREN.Utilities;
using MELROREN.Controller;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.Storage;
using StorageHelpers;
using MELROREN.SceneLoading;

namespace MELROREN.GameSparks
{
	/// <summary>
	/// Inherits the base class to perform a more fine-grained synchronization,
	/// Using the lifecycle data of the device to determine whether or not to
	/// Overwrite local versions when the cloud data is superior
	/// </summary>
	public class MELRORENGameSparksCloudSaveController : GameSparksCloudSaveController
	{
		#region Native implementation

		protected GameSparksAuthenticator Authenticator => RootController.Instance.GameSparksControllerForever.Authenticator;

		// Since the lifecycle data is actually an object then we 
		// Need to temporarily store the new replaced storage in a static variable
		// To be able to access it after the reload
		static private Dictionary<string, object> ReplacingGameLifecycleData = null;
		/// <summary>
		/// Like ReplacingGameLifecycleData, survives the scene reload and is taken once by the next
		/// Deserialize.
		/// </summary>
		static private Dictionary<string, long> ReplacingDeviceSaveIndices;

		private const string LogTag = "CloudSave";

		private const string CloudSaveLastKnownIndexKey = "CloudSaveLastKnownIndex";
		private const string CloudSaveDeviceIDKey = "CloudSaveDeviceID";
		private const string CloudSaveDeviceNameKey = "CloudSaveDeviceName";
		private const string CloudSaveDeviceSyncIndicesKey = "CloudSaveDeviceSyncIndices";
		private const string MigrationVersionKey = "MigrationVersion";

		private Dictionary<string, long> _cloudSaveDeviceIndices;

		/// <summary>
		/// This device's push counter in the per-device map. It reads 0 before the device's first
		/// push.
		/// </summary>
		private long DeviceSaveIndex
		{
			get
			{
				long index;
				if (!_cloudSaveDeviceIndices.TryGetValue(DeviceInfo.UniqueID, out index))
					return 0;
				return index;
			}
			set { _cloudSaveDeviceIndices[DeviceInfo.UniqueID] = value; }
		}

		public MELRORENGameSparksCloudSaveController(Dictionary<string, object> storage) : base(storage)
		{
		}

		// When the game detects that the storage needs to be 
		// overwritten before starting, the code within the game will
		// Handle this situation. Afterwards this method is there
		// To make sure we don't overwrite the already overwritten
		// Storage, we then just return the replaced storage and forget
		// about it :)
		public static Dictionary<string, object> ConsumeCloudStorageOverride()
		{
			// Hands the replacement out once. Later calls return null.
			Dictionary<string, object> storage = ReplacingGameLifecycleData;
			ReplacingGameLifecycleData = null;
			return storage;
		}

		public static bool HasCloudStorageOverride
		{
			get { return ReplacingGameLifecycleData != null; }
		}

		#endregion

		#region Overloaded GameSparksCloudSaveController methods

		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> storage = base.Serialize();
			// Device indices are saved with the base data so that conflicts can still be detected
			// after a restart.
			SubDictionary.Set(storage, CloudSaveDeviceSyncIndicesKey, _cloudSaveDeviceIndices);

			return storage;
		}

		protected override void Deserialize(Dictionary<string, object> storage)
		{
			base.Deserialize(storage);

			// After a remote overwrite, the indices pulled with that save replace the stored ones,
			// so the loaded save matches its own indices.
			if (ReplacingDeviceSaveIndices != null)
			{
				_cloudSaveDeviceIndices = ReplacingDeviceSaveIndices;
				ReplacingDeviceSaveIndices = null;
			}
			else
			{
				_cloudSaveDeviceIndices = SubDictionary.Get(storage, new Dictionary<string, long>(),
					CloudSaveDeviceSyncIndicesKey);
			}
		}

		public void SynchronizeCloudSave()
		{
			SynchronizeCloudSaveBeforeCallback(null);
		}

		public void SynchronizeCloudSaveBeforeCallback(Action callback)
		{
			FetchCloudSaveMetaData((meta, conflict) =>
			{
				if (Destroyed)
				{
					Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
					return;
				}

				// Remote indices are adopted before the conflict is resolved. Keeping the local
				// game then pushes with indices that include every remote device.
				if (meta.Success)
					_cloudSaveDeviceIndices = meta.DeviceSyncIndices; // pull in latest device indices

				switch (conflict)
				{
					case ConflictType.None:
						OverwriteRemoteWithLocal(callback);
						break;
					// A newer remote migration version syncs nothing. The prompt can only quit.
					case ConflictType.VersionMismatch:
						PromptUpdateRequired(meta);
						break;
					case ConflictType.Conflict:
						AskToReplaceSaveGame(meta,
							() => { OverwriteRemoteWithLocal(callback); }, // Keep local (i.e. overwrite GS)
							OverwriteLocalWithRemote); // Keep remote (i.e. overwrite local)
						break;
					default:
						break;
				}
			});
		}


		public void FetchCloudSaveMetaData(Action<CloudSaveMetaDataResult, ConflictType> callback)
		{
			if (RootController.Instance == null)
			{
				Debug.LogWarningFormat("[{0}] Tried to synchronize save game with the cloud, but found no RootController", LogTag);
				return;
			}

			if (Authenticator.IsLoggedIn)
			{
				FetchCloudSaveMetaData(IXBERO.Storage.StorageLifecycle.Game.ToString(), metaDataResult =>
				{
					if (Destroyed)
					{
						Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
						return;
					}

					Dictionary<string, long> deviceIndices = metaDataResult.DeviceSyncIndices;

					// With no save in the cloud there is nothing to conflict with, so the local
					// game gets pushed.
					if (!metaDataResult.HasSyncData)
					{
						callback.Fire(metaDataResult, ConflictType.None);
						return;
					}

					ConflictType conflictType = HasConflictWithLocalGame(deviceIndices, metaDataResult.MigrationVersion);

					callback.Fire(metaDataResult, conflictType);
				});
			}
			else
			{
				// Without login the result is a failure with no conflict, so the caller keeps its
				// indices.
				callback.Fire(new CloudSaveMetaDataResult(GSError.NotLoggedIn, new GSData()), ConflictType.None);
			}
		}


		public void OverwriteLocalWithRemote()
		{
			Authenticator.TryAuthenticated(() =>
			{
				if (this.Destroyed)
				{
					Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
					return;
				}

				PullCloudSaveData(StorageLifecycle.Game.ToString(), result =>
				{
					if (this.Destroyed)
					{
						Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
						return;
					}

					if (result.HasSyncData)
					{
						string data = result.LastSyncData();
						// Held statically so it survives the Restart scene load. The game takes it
						// through ConsumeCloudStorageOverride.
						ReplacingGameLifecycleData = Storage.StringToDict(data);
						ReplacingDeviceSaveIndices = result.DeviceSyncIndices;
						RegularLoader.LoadScene("Restart");
					}
				});
			});
		}

		public void OverwriteRemoteWithLocal(Action callback = null)
		{
			Authenticator.TryAuthenticated(() =>
			{
				if (this.Destroyed)
				{
					Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
					return;
				}

				PushGameStorageToCloudSave(null, callback);
			});
		}

		// Ask the user whether to keep the cloud save or the local save
		private void AskToReplaceSaveGame(CloudSaveMetaDataResult metaDataResult, Action overwriteCloudCallback, Action overwriteLocalCallback)
		{
			AlertController alertController = AlertController.Instance;
			if (alertController != null)
			{
				alertController.Show<GenericAlert>(alert =>
				{
					Dictionary<string, string> lastSyncMetaData = metaDataResult.LastSyncMetaData;

					Localization.RawString content = Localization.Format(Localization.Key("found_conflicting_savegame"),
						Localization.LongDateTime(System.DateTime.Now + metaDataResult.LastSyncDateDiff.Value),
						(lastSyncMetaData.ContainsKey(CloudSaveDeviceNameKey))
							? Localization.Literal(lastSyncMetaData[CloudSaveDeviceNameKey])
							: Localization.Key("cloud_save_unknown_device"));

					// Yes keeps the cloud save and overwrites the local one. No keeps the local
					// save.
					alert.LookLikeYesNoAlert(content, overwriteLocalCallback, overwriteCloudCallback);
				});
			}
		}

		// If the local migration version is behind, ask the user to restart after updating
		private void PromptUpdateRequired(CloudSaveMetaDataResult metaDataResult)
		{
			AlertController alertController = AlertController.Instance;
			if (alertController != null)
			{
				alertController.Show<GenericAlert>(alert =>
				{
					Dictionary<string, string> lastSyncMetaData = metaDataResult.LastSyncMetaData;
					string storedGameVersion = metaDataResult.GameVersion;

					Localization.RawString content = Localization.Format(
						Localization.Key("found_conflicting_savegame_incompatible"),
						Localization.LongDateTime(System.DateTime.Now + metaDataResult.LastSyncDateDiff.Value),
						(lastSyncMetaData.ContainsKey(CloudSaveDeviceNameKey))
							? Localization.Literal(lastSyncMetaData[CloudSaveDeviceNameKey])
							: Localization.Key("cloud_save_unknown_device"),
						Localization.Literal(storedGameVersion));

					// Both buttons quit the application.
					alert.ConfigureAsSingleButtonAlert(content, Localization.Key("confirm_exit.title"), Application.Quit, Application.Quit);
				});
			}
		}

		// GameStorage needs to be overwritten afterwards,
		// This method overwrites lifecycle data before
		// Because the GameStorage is an object that needs a consumer
		// To insert it into the game.
		private void PushGameStorageToCloudSave(string save = null, Action callback = null)
		{
			if (RootController.Instance == null)
			{
				Debug.LogWarningFormat("[{0}] Tried to push save game to the cloud, but found no RootController", LogTag);
				return;
			}

			// Raised before the push starts, so every push attempt carries a new index in its
			// metadata, even one that never reaches the cloud.
			DeviceSaveIndex++;

			Authenticator.TryAuthenticated(() =>
			{
				if (this.Destroyed)
				{
					Debug.LogWarning("Doing a CloudSave callback while the controller was destroyed.");
					return;
				}

				if (Authenticator.IsLoggedIn)
				{
					// A null save pushes the current player storage.
					PushCloudSaveData(StorageLifecycle.Game.ToString(), CreateLocalMetaData(), save ?? RootController.Instance.GetPlayerStorageString(), callback);
				}
				else
				{
					callback.Fire();
				}
			});
		}

		private Dictionary<string, string> CreateLocalMetaData()
		{
			return new Dictionary<string, string>
			{
				{ CloudSaveDeviceNameKey, SystemInfo.deviceModel },
				{ CloudSaveDeviceIDKey, DeviceInfo.UniqueID },
				{ CloudSaveLastKnownIndexKey, DeviceSaveIndex.ToString() },
				{ MigrationVersionKey, RootController.Instance.GameMigrationController.MigratorVersion.ToString() }
			};
		}

		private ConflictType HasConflictWithLocalGame(Dictionary<string, long> deviceSyncIndices, int migratorVersion)
		{
			// A remote save from an equal or older migrator is accepted. Only a newer one is a
			// mismatch.
			bool migratorsMatch = (migratorVersion <= RootController.Instance.GameMigrationController.MigratorVersion);

			if (!migratorsMatch)
			{
				Debug.LogFormat("[{0}] Conflict with local game detected:\nMigrator version = {1} local vs {2} remote", LogTag,
					RootController.Instance.GameMigrationController.MigratorVersion, migratorVersion);
				return ConflictType.VersionMismatch;
			}

			// Critera for local game being the cloud game:
			// 1) It has a higher index for a device ID on record (from another device)
			// 2) It has a device ID not registered

			bool hasAhead = false;
			string deviceID = string.Empty;
			long deviceIndex = -1;
			long lastKnownIndex = 0;

			// 1)
			foreach (KeyValuePair<string, long> deviceIndexPair in deviceSyncIndices)
			{
				// 2)
				hasAhead = (!_cloudSaveDeviceIndices.ContainsKey(deviceIndexPair.Key) ||
							deviceIndexPair.Value > _cloudSaveDeviceIndices[deviceIndexPair.Key]);
				if (hasAhead)
				{
					deviceID = deviceIndexPair.Key;
					deviceIndex = deviceIndexPair.Value;
					_cloudSaveDeviceIndices.TryGetValue(deviceIndexPair.Key, out lastKnownIndex);
					// The first device ahead decides the result. The rest only go unlogged.
					break;
				}
			}

			if (hasAhead)
			{
				Debug.LogFormat(
					"[{0}] Conflict with local game detected:\nLocal  deviceID = {1}\nRemote deviceID = {2}\nlastKnownIndex  = {3}\nactualIndex     = {4}",
					LogTag, DeviceInfo.UniqueID, deviceID, lastKnownIndex, deviceIndex);
			}

			return hasAhead ? ConflictType.Conflict : ConflictType.None;
		}

		#endregion
	}
}
