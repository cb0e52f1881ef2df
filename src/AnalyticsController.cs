/*
 * Forwards gameplay milestones to analytics services. The first-purchase, first-merge,
 * first-to-road and level methods report to both FacebookManager and GameAnalytics, while the
 * ad-watch and car-level methods report only to GameAnalytics. The flag and counter properties
 * read and write PlayerPrefs on every access, so their values persist across sessions and default
 * to 0. FacebookManager.instance must already be set before any forwarding method runs.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AnalyticsController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so a component that wakes later replaces an
    /// earlier one.
    /// </summary>
    public static AnalyticsController instance;

    /// <summary>
    /// These public flags read 0 until some caller sets them; this class never writes them itself.
    /// </summary>
    public int IsACarMerged
    {
        get { return PlayerPrefs.GetInt("IsACarMerged", 0); }
        set { PlayerPrefs.SetInt("IsACarMerged", value); }
    }
    public int IsACarBought
    {
        get { return PlayerPrefs.GetInt("IsACarBought", 0); }
        set { PlayerPrefs.SetInt("IsACarBought", value); }
    }
    public int IsACarPutToRoad
    {
        get { return PlayerPrefs.GetInt("IsACarPutToRoad", 0); }
        set { PlayerPrefs.SetInt("IsACarPutToRoad", value); }
    }

    /// <summary>
    /// Each ++ is a PlayerPrefs read followed by a write, so a stored 3 becomes 4.
    /// </summary>
    int NumberOf2xWatchBeforeLevel6
    {
        get { return PlayerPrefs.GetInt("NumberOf2xWatchBeforeLevel6", 0); }
        set { PlayerPrefs.SetInt("NumberOf2xWatchBeforeLevel6", value); }
    }
    int NumberOf2xWatchAfterLevel6
    {
        get { return PlayerPrefs.GetInt("NumberOf2xWatchAfterLevel6", 0); }
        set { PlayerPrefs.SetInt("NumberOf2xWatchAfterLevel6", value); }
    }

    public void Awake()
    {
        instance = this;
    }

    public void LogFirstCarPurchase()
    {
        FacebookManager.instance.LogFirstCarPurchase();
        GameAnalytics.NewDesignEvent("First Car Purchased");
    }

    public void LogFirstMergePurchase()
    {
        FacebookManager.instance.LogFirstMergePurchase();
        GameAnalytics.NewDesignEvent("First Car Merge");
    }

    public void LogFirstCarToRoadPurchase()
    {
        FacebookManager.instance.LogFirstCarToRoadPurchase();
        GameAnalytics.NewDesignEvent("First Car To Road");
    }

    public void LogAchievedLevelEvent(int level)
    {
        FacebookManager.instance.LogAchievedLevelEvent(level);
        // The level is sent as the event value, so GameAnalytics gets a single event name that
        // carries a number.
        GameAnalytics.NewDesignEvent("Achieved Level", level);
    }

    public void Log2xSpeedWatchedEventBeforeLevel6()
    {
        NumberOf2xWatchBeforeLevel6++;
        GameAnalytics.NewDesignEvent("NumberOf2xWatchBeforeLevel6");
        LogDoublePrizeWatchEvent();
    }
    public void Log2xSpeedWatchedEventAfterLevel6()
    {
        NumberOf2xWatchAfterLevel6++;
        GameAnalytics.NewDesignEvent("NumberOf2xWatchAfterLevel6");
        LogDoublePrizeWatchEvent();
    }

    void LogDoublePrizeWatchEvent()
    {
        GameAnalytics.NewDesignEvent("DoublePrizeWatchEvent");
    }

    public void LogBuyCarWatchedEvent(int carLevel)
    {
        // The car level becomes part of the event name with a value of 1, so level 7 gives
        // BuyCarWatchedEvent:7; the second event counts every such watch under one name.
        GameAnalytics.NewDesignEvent("BuyCarWatchedEvent:" + carLevel, 1);
        GameAnalytics.NewDesignEvent("BuyCarWatchedEventTotalCount");
    }

    public void LogAchievedCarLevel(int newLevel)
    {
        GameAnalytics.NewDesignEvent("AchievedCarLevel:" + newLevel, 1);
    }
}
