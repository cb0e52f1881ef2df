// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics), an analytics service here:
// each design event is printed.
using System;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) => Console.WriteLine("gameanalytics: event " + eventName);

        public static void NewDesignEvent(string eventName, float eventValue) => Console.WriteLine("gameanalytics: event " + eventName + " = " + eventValue);
    }
}
