/*
 * Persists game data by calling RootController's SaveAll every saveInterval seconds, when the app
 * is paused and when this singleton is destroyed. Each save path skips silently if no
 * RootController instance exists.
 */
using System.Collections;
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN
{
    public sealed class StorageController: MonoBehaviourSingleton<StorageController>
    {
        [SerializeField]
        private float saveInterval = 10f;

        protected override void Awake()
        {
            base.Awake();
        }
        
        protected override void Start()
        {
            base.Start();
            // A zero or negative interval turns off periodic saving; the pause and destroy saves
            // still run.
            if (saveInterval > 0f)
            {
                StartCoroutine(SaveAllPeriodically());
            }
        }
        
        private void OnApplicationPause(bool pauseStatus)
        {
            var inst = RootController.Instance;
            if (inst != null)
            {
                // GameStats is notified on both pause and resume, while the save below runs only
                // on pause and after that notification.
                inst.GameStats.OnApplicationPause(pauseStatus);
            }

            if (pauseStatus)
            {
                SaveGame();
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SaveGame();
        }

        private IEnumerator SaveAllPeriodically()
        {
            while (true)
            {
                yield return new WaitForSeconds(saveInterval);
                SaveGame();
            }
        }

        private void SaveGame()
        {
            var inst = RootController.Instance;
            if (inst != null)
            {
                inst.SaveAll();
            }
        }
    }
}
