/*
 * Calls the server's cloud-save events to fetch metadata, pull data and push data for a save id,
 * sending only when the SDK is available and authenticated. Responses are wrapped in result types
 * that read fields from the response script data lazily, so each property re-reads its key on
 * every access. Once Delete marks the controller destroyed, late responses are dropped without
 * calling back. Serialize and Deserialize hold no state here and are virtual so subclasses can
 * override them.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using MELROREN.Utilities;
using UnityEngine;

namespace GameSparks
{
	public class GameSparksCloudSaveController : GameSparksControllerBase
	{
		public enum ConflictType
		{
			None,
			VersionMismatch,
			Conflict
		}

		protected bool Destroyed { get; private set; }

		private const string Tag = "CloudSave";
		
		private const string ServerHasSyncDataKey = "HasSyncData";
		private const string ServerLastSyncDateKey = "LastSyncDate";
		private const string ServerLastSyncDateDiffKey = "LastSyncDateDiff";
		private const string ServerLastSyncMetaDataKey = "LastSyncMetaData";
		private const string ServerLastSyncDataKey = "LastSyncData";
		private const string ServerDeviceSyncIndicesKey = "DeviceSyncIndices";
		private const string MigrationVersionKey = "MigrationVersion";
		private const string GameVersionKey = "GameVersion";

		public GameSparksCloudSaveController(Dictionary<string, object> storage)
		{
			Deserialize(storage);
		}

		public virtual Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			return dictionary;
		}

		protected virtual void Deserialize(Dictionary<string, object> storage)
		{
		}

		public virtual void Delete()
		{
			Destroyed = true;
		}

		/// <summary>
		/// Failed and unconnected calls pass a new, empty GSData rather than null, so the getters
		/// can read it without a null check.
		/// </summary>
		public class CloudSaveMetaDataResult : Result
		{
			protected GSData data;

			public CloudSaveMetaDataResult(GSError error, GSData scriptData) :
				base(error)
			{
				data = scriptData;
			}

			public bool HasSyncData
			{
				get
				{
					bool? hasSyncData = data.GetBoolean(ServerHasSyncDataKey);
					return hasSyncData ?? false;
				}
			}

			public DateTime? LastSyncDate
			{
				get
				{
					long? lastSyncDate = data.GetLong(ServerLastSyncDateKey);
					if (lastSyncDate != null)
					{
						// The server value is milliseconds since the Unix epoch in UTC; for
						// example, 86400000 gives 1970-01-02 00:00 UTC.
						return Epoch.AddMilliseconds((double)lastSyncDate);
					}
					return null;
				}
			}

			public TimeSpan? LastSyncDateDiff
			{
				get
				{
					long? lastSyncDateDiff = data.GetLong(ServerLastSyncDateDiffKey);
					if (lastSyncDateDiff != null)
					{
						return TimeSpan.FromMilliseconds((double)lastSyncDateDiff);
					}
					return null;
				}
			}

			/// <summary>
			/// Builds a new dictionary on each access and converts every value with ToString; a
			/// missing section yields an empty dictionary.
			/// </summary>
			public Dictionary<string, string> LastSyncMetaData
			{
				get
				{
					Dictionary<string, string> dict = new Dictionary<string, string>();
					GSData scriptData = data.GetGSData(ServerLastSyncMetaDataKey);
					if (scriptData == null)
					{
						return dict;
					}
					foreach (KeyValuePair<string, object> pair in scriptData.BaseData)
					{
						dict.Add(pair.Key, pair.Value.ToString());
					}
					return dict;
				}
			}

			public Dictionary<string, long> DeviceSyncIndices
			{
				get
				{
					Dictionary<string, long> dict = new Dictionary<string, long>();
					GSData scriptData = data.GetGSData(ServerDeviceSyncIndicesKey);
					if (scriptData == null)
					{
						return dict;
					}
					foreach (KeyValuePair<string, object> pair in scriptData.BaseData)
					{
						// Values are parsed from their string form, so a non-numeric entry makes
						// Int64.Parse throw FormatException.
						dict.Add(pair.Key, Int64.Parse(pair.Value.ToString()));
					}
					return dict;
				}
			}

			/// <summary>
			/// Read from the sync metadata rather than from the top-level data; -1 means the
			/// metadata has no migration entry, and a non-numeric entry makes int.Parse throw.
			/// </summary>
			public int MigrationVersion
			{
				get
				{
					Dictionary<string, string> dict = LastSyncMetaData;
					if (dict.ContainsKey(MigrationVersionKey))
					{
						return int.Parse(dict[MigrationVersionKey]);
					}

					return -1;
				}
			}

			public string GameVersion
			{
				get
				{
					string gameVersion = data.GetString(GameVersionKey);
					// Turns a missing or empty version into string.Empty, never null.
					return string.IsNullOrEmpty(gameVersion) ? string.Empty : gameVersion;
				}
			}
				
		}

		public class CloudSaveDataResult : CloudSaveMetaDataResult
		{
			public CloudSaveDataResult(GSError error, GSData scriptData) :
				base(error, scriptData)
			{}

			public string LastSyncData()
			{
				return data.GetString(ServerLastSyncDataKey);
			}
		}

		public void FetchCloudSaveMetaData(string id, Action<CloudSaveMetaDataResult> callback)
		{
			if (GS.Available && GS.Authenticated)
			{
				LogEventRequest_CloudSaveFetchMetaData request = new LogEventRequest_CloudSaveFetchMetaData();
				request.Set_DataID(id)
					.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
					.SetDurable(false)
					.Send(response =>
					{
						// After Delete the response is discarded and the callback never runs.
						if (Destroyed)
							return;
					
						// Errors are logged before they are mapped, so every failed fetch is
						// logged whatever its GSError kind.
						LogErrors(response);
						if (response.HasErrors)
						{
							Result errorResult = FormulateResult(response);
							callback.Fire(new CloudSaveMetaDataResult(errorResult.Error, new GSData()));
							return;
						}
						
						CloudSaveMetaDataResult result = new CloudSaveMetaDataResult(GSError.None, response.ScriptData);
						callback.Fire(result);
					});
			}
			else
			{
				// Reports NoConnection synchronously, without sending, when the SDK is unavailable
				// or not authenticated.
				callback.Fire(new CloudSaveMetaDataResult(GSError.NoConnection, new GSData()));
			}
		}

		public void PullCloudSaveData(string id, Action<CloudSaveDataResult> callback)
		{
			if (GS.Available && GS.Authenticated)
			{
				LogEventRequest_CloudSavePullData request = new LogEventRequest_CloudSavePullData();
				request.Set_DataID(id)
					.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
					.SetDurable(false)
					.Send(response =>
					{
						if (Destroyed)
							return;
					
						LogErrors(response);
						if (response.HasErrors)
						{
							Result errorResult = FormulateResult(response);
							callback.Fire(new CloudSaveDataResult(errorResult.Error, new GSData()));
							return;
						}
						
						CloudSaveDataResult result = new CloudSaveDataResult(GSError.None, response.ScriptData);
						callback.Fire(result);
					});
			}
			else
			{
				callback.Fire(new CloudSaveDataResult(GSError.NoConnection, new GSData()));
			}
		}
		
		/// <summary>
		/// Unlike fetch and pull, nothing is reported when the SDK is unavailable or not
		/// authenticated: no request is sent and the callback is not invoked. When a response
		/// arrives, the callback fires whether or not it carried errors.
		/// </summary>
		public void PushCloudSaveData(string id, Dictionary<string, string> metadata, string data, Action callback = null)
		{
			if (GS.Available && GS.Authenticated)
			{
				Debug.LogFormat("[{0}] Pushing data for savegame '{1}'.", Tag, id);
				LogEventRequest_CloudSavePushData request = new LogEventRequest_CloudSavePushData();
				request.Set_DataID(id)
					.Set_MetaData(ToGSData(metadata))
					.Set_Data(data)
					.SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
					.SetDurable(false)
					.Send(response =>
				{
					if (Destroyed)
						return;
					
					LogErrors(response);
					callback.Fire();
				});
			}
		}
		
		/// <summary>
		/// Copies each metadata pair into the GSData base dictionary as a string value.
		/// </summary>
		private GSData ToGSData(Dictionary<string, string> dict)
		{
			GSData gsDict = new GSData();
			
			foreach (var pair in dict)
			{
				gsDict.BaseData.Add(pair.Key, pair.Value);
			}
			
			return gsDict;
		}
	}
}
