// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): an analytics service that only logs what it is given.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: Initialize");
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: NewDesignEvent " + eventName);
        }
    }
}
