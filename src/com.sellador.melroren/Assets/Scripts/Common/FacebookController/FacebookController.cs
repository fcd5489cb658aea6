/*
 * Initializes the Facebook SDK at startup and on every resume, or only logs an app activation if
 * the SDK is already initialized.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookController : MonoBehaviour
{
    public void Awake()
    {
        AndroidJNIHelper.debug = false;

        InitOrActivateFB();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            InitOrActivateFB();
        }
    }

    private static void InitOrActivateFB()
    {
        if(FB.IsInitialized)
        {
            Debug.Log("[FacebookController] Activating Facebook SDK.");
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("[FacebookController] Initializing Facebook SDK.");
            // After a fresh init, activation runs in the init callback, once the SDK is ready.
            FB.Init(delegate() { FB.ActivateApp(); });
        }
    }
}
