// Stand-in for the engine's ad service (UnityEngine.Advertisements): a plain stand-in that shows no ad. It
// writes a line when an ad shows, and the rewarded video reports Finished to its callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported = true;
        public static bool allowPrecache;
        private static bool initialized;

        public static void Initialize(string appId, bool testMode) { initialized = true; }

        // An ad is ready once the service is initialized on a supported platform.
        public static bool isReady(string zoneId = null) { return isSupported && initialized; }

        public static void Show() { Console.WriteLine("Unity ad: interstitial shown"); }

        public static void Show(string zoneId, ShowOptions options)
        {
            Console.WriteLine("Unity ad: " + zoneId + " video shown");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
