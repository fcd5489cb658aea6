/*
 * Warns the player about storage problems. On Start it compares free disk space with a megabyte
 * threshold and shows a low-space alert, then polls the storage layer's warning state every few
 * seconds. On a directory-permission or disk-full warning it shows an alert that ends with
 * quitting the app. A static flag shared by all instances stops the free-space check from
 * repeating once it has passed or its alert was shown.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.Storage;
using UnityEngine;

public class StorageChecker:MonoBehaviour{
    /// <summary>
    /// Set only when space was enough or an alert controller existed to show the warning; without a
    /// controller, the next StorageChecker's Start checks again.
    /// </summary>
    private static bool _hasCheckedAvailableSize = false;
    [SerializeField]
    float checkIntervalSeconds = 2;
    [SerializeField]
    int warningThresholdMB = 10;


    private void Start()
    {
        CheckAvailableStorage();
        StartCoroutine(CheckWasAbleToWriteRoutine());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    System.Collections.IEnumerator CheckWasAbleToWriteRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(checkIntervalSeconds);
            // This test runs on every pass of the loop, so while the warning stays set a new alert
            // is requested each interval.
            if (Storage.StorageWarning == StorageWarning.CreateDirectoryUnauthorizedException ||
                Storage.StorageWarning == StorageWarning.DiskFull)
            {
                var alertController = IXBERO.AlertSystem.AlertController.Instance;
                if (alertController != null){
                    alertController.Show<GenericAlert>(alert => {
                    alert.LookLikeOkAlert(Localization.Key("disk_full_msg"));
                    // Replaces the alert's buttons with one Default button labelled by the
                    // confirm_exit.title key.
                    alert.RemoveAllButtons();
                    alert.AddButton(new GenericAlert.ButtonInfo(
                        GenericAlert.ButtonType.Default, null,  Localization.Key("confirm_exit.title"), null,true));
                    // Quitting is tied to the alert being hidden, so any way of dismissing it ends
                    // the app.
                    alert.HiddenEvent += alert1 => { Application.Quit(); };
                });
                }
            }    
        }
    }

    private void CheckAvailableStorage()
    {
        if (!_hasCheckedAvailableSize)
        {
            var availableStorage =SimpleDiskUtils.DiskUtils.CheckAvailableSpace();
            Debug.LogFormat("[StorageChecker] Available storage size: {0}MB.", availableStorage.ToString());
            // Values are in megabytes, e.g. 8 MB free against the default threshold of 10 shows
            // the warning.
            if (availableStorage < warningThresholdMB){
            Debug.LogErrorFormat("[StorageChecker] Available storage is getting to low: {0}MB.", availableStorage.ToString());
            var alertController = IXBERO.AlertSystem.AlertController.Instance;
                if (alertController != null){
                    alertController.Show<GenericAlert>(alert => {
                    alert.LookLikeOkAlert(Localization.Key("low_disk_space"));
                });
                    _hasCheckedAvailableSize = true;    
                }
          }
            else
            {
                _hasCheckedAvailableSize = true;    
            }
        }
    }
}
