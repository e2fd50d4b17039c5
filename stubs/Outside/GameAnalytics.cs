// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): design events are recorded in
// DesignEvents ("id" or "id:value") and printed, as the analytics service would receive them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static List<string> DesignEvents = new List<string>();

        public static void NewDesignEvent(string eventName) { Record(eventName); }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record(eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        static void Record(string e)
        {
            lock (DesignEvents) DesignEvents.Add(e);
            Console.WriteLine("ANALYTICS design " + e);
        }
    }
}
