/*
 * Keeps the cloud save in step with local progress by asking the cloud save controller to
 * synchronize on start, on resume, on a fixed period, and after player stats, campaign progress or
 * card pack promises change. Every request goes through RequestSync, which throttles syncs using a
 * UTC tick timestamp kept in session storage. Requests made while a delayed sync is pending are
 * dropped. Handlers are attached in Awake, so RootController's player, campaign and card pack
 * controllers must already exist then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Invoker;
using MELROREN.Controller;
using MELROREN.GameSparks;
using UnityEngine;


namespace MELROREN {
    public class CloudSaveRoutineController : MonoBehaviour {

        /// <summary>
        /// Zero or less skips the periodic coroutine in Start. Setting it to zero later ends the
        /// loop after the current wait.
        /// </summary>
        [SerializeField]
        [Tooltip("0 to turn of periodic checking")]
        private float periodicSyncIntervalSeconds = 60f;

        /// <summary>
        /// With zero, the gap to the last sync is never positive, so every request syncs at once.
        /// </summary>
        [SerializeField]
        [Tooltip("0 to sync ASAP when needed")]
        private float minimumSecondsBetweenSyncs = 10f;

        /// <summary>
        /// Set by change events and cleared when a sync starts. While it is set, further changes
        /// request nothing, so a burst of changes leads to one sync.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Non-null only while a delayed sync is waiting. RequestSync uses it as a guard, and
        /// Synchronize clears it.
        /// </summary>
        private IEnumerator _waitForSyncRoutine;
        private const string LastTimeCloudSaveSyncedKey = "lastTimeCloudSaveSynced";


        private MELRORENGameSparksCloudSaveController CloudSaver
        {
            get
            {
                return RootController.Instance.GameSparksControllerGame.CloudSaveController;
            }
        }


        void Awake ()
        {
            RegisterEventHandlers ();
        }


        void Start ()
        {
            RequestSync();

            if (periodicSyncIntervalSeconds > 0)
            {
                StartCoroutine(SyncCloudSavePeriodically());
            }
        }


        void OnDestroy ()
        {
            DeregisterEventHandlers ();
            // Also stops any pending delayed sync along with the periodic loop.
            StopAllCoroutines ();
        }


        /// <summary>
        /// Only resuming triggers a sync. Pausing does nothing here.
        /// </summary>
        private void OnApplicationPause (bool pause) {
            if (!pause) {
                RequestSync();
            }
        }


        #region Cloud synchronization

        private void RegisterEventHandlers ()
        {
            RootController.Instance.Player.StatsChangedEvent += OnPlayerStatsChanged;
            RootController.Instance.CampaignController.CampaignProgressChangedEvent += OnCampaignProgressChanged;
            RootController.Instance.CardPackController.CardPackAddedEvent += OnPromiseChanged;
            RootController.Instance.CardPackController.CardPackStartedUnlockingEvent += OnPromiseChanged;
        }


        private void DeregisterEventHandlers()
        {
            RootController.Instance.Player.StatsChangedEvent -= OnPlayerStatsChanged;
            RootController.Instance.CampaignController.CampaignProgressChangedEvent -= OnCampaignProgressChanged;
            RootController.Instance.CardPackController.CardPackAddedEvent -= OnPromiseChanged;
            RootController.Instance.CardPackController.CardPackStartedUnlockingEvent -= OnPromiseChanged;
        }


        private void OnPlayerStatsChanged ()
        {
            MarkAsDirty();
        }


        private void OnCampaignProgressChanged (int bg, int ar)
        {
            MarkAsDirty();
        }


        private void OnPromiseChanged (int slot, CardPacks.CardPackPromise promise)
        {
            MarkAsDirty ();
        }


        private IEnumerator SyncCloudSavePeriodically ()
        {
            while (periodicSyncIntervalSeconds > 0f)
            {
                yield return new WaitForSeconds(periodicSyncIntervalSeconds);
                RequestSync();
            }
        }


        private float GetMinimumWaitTimeTillNextSync()
        {
            DateTime now = DateTime.UtcNow;
            var storage = RootController.Instance.GetSessionStorage();
            // A stored value of 0 ticks is the earliest DateTime, so the result clamps to zero and
            // the sync runs immediately.
            var lastTimedSynced = new DateTime(StorageHelpers.DictionaryField.Get<long>(storage, 0, LastTimeCloudSaveSyncedKey), DateTimeKind.Utc);
            var minimumBetweenSyncs = TimeSpan.FromSeconds(minimumSecondsBetweenSyncs);
            // Example: last sync at 12:00:00 with a 10 s gap. At 12:00:04 this gives a 6 s wait.
            // At 12:00:15 it gives -5, which clamps to 0.
            var minimumTimeTillNextSync = (lastTimedSynced + minimumBetweenSyncs) - now;
            var minimumSecondsTillNextSync = (float)minimumTimeTillNextSync.TotalSeconds;

            return Mathf.Max(0f, minimumSecondsTillNextSync);
        }


        private void MarkAsDirty()
        {
            if (_isDirty)
                return;

            _isDirty = true;
            RequestSync();
        }


        // If minimum time before the next sync is already elapsed, synchronizes immediately;
        // otherwise, it waits until the minimum time elapses.
        private void RequestSync()
        {
            if (_waitForSyncRoutine != null)
                return; 

            float minimumWaitTimeTillNextSync = GetMinimumWaitTimeTillNextSync();
            if (minimumWaitTimeTillNextSync <= 0f)
            {
                Synchronize();
            }
            else
            {
                // InvokeAction runs Synchronize after the delay. The routine is kept so later
                // requests are ignored and it can be stopped.
                StartCoroutine(_waitForSyncRoutine = ActionRoutine.InvokeAction(Synchronize, minimumWaitTimeTillNextSync));
            }            
        }


        private void CancelWaitForSync()
        {
            if (_waitForSyncRoutine != null) {
                StopCoroutine(_waitForSyncRoutine);
                _waitForSyncRoutine = null;
            }
        }


        private void SyncStarted()
        {
            var storage = RootController.Instance.GetSessionStorage();
            StorageHelpers.DictionaryField.Set(storage, LastTimeCloudSaveSyncedKey, DateTime.UtcNow.Ticks);

            _isDirty = false;
        }


        /// <summary>
        /// The timestamp records when the sync was started, not when it finished, so throttling
        /// counts from here. Clearing the pending routine afterwards lets the next request schedule
        /// again.
        /// </summary>
        private void Synchronize()
        {
            CloudSaver.SynchronizeCloudSave();
            SyncStarted();
            CancelWaitForSync();
        }

        #endregion
    }
}
