/*
 * Starts the Facebook SDK and logs app events. Awake initialises the SDK if needed and then
 * activates the app, and OnApplicationPause repeats that on resume. The log methods send fixed
 * event names, and the level method passes the level as a string in fb_level.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour {

    public static FacebookManager instance;

    void Awake()
    {
        instance = this;

        // Initialize FB SDK
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // ActivateApp runs inside the Init callback, so it happens only after initialisation
            // finishes.
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
    }

    public void LogFirstCarPurchase()
    {
        FB.LogAppEvent("First Car Purchased");
    }

    public void LogFirstMergePurchase()
    {
        FB.LogAppEvent("First Car Merge");
    }

    public void LogFirstCarToRoadPurchase()
    {
        FB.LogAppEvent("First Car To Road");
    }

    public void LogAchievedLevelEvent(int level)
    {
        var logEventParams = new System.Collections.Generic.Dictionary<string, object>();
        logEventParams["fb_level"] = level.ToString();
        FB.LogAppEvent("fb_mobile_level_achieved", null, logEventParams);

    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume, when pauseStatus is false, reactivates the app; pausing does nothing.
        if (!pauseStatus)
        {
            // App resume
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }


    private void OnGUI()
    {
    }

}
