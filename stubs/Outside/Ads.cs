// Stand-in for a mobile ad network SDK (interstitial and rewarded video ads, the kind of plugin AdManager
// calls): no network; an ad "loads" at once when the SDK is initialized, showing it prints to stdout, and the
// ad completes (a rewarded one is finished unless the viewer is set to skip it).
using System;
using System.Collections.Generic;

namespace AdNetwork
{
    public enum AdType { Interstitial, Rewarded }
    public enum ShowResult { Finished, Skipped, Failed }

    public static class Ads
    {
        public static bool IsInitialized { get; private set; }
        public static bool SkipRewarded;
        public static readonly List<string> ShownAds = new List<string>();

        private static readonly HashSet<string> loaded = new HashSet<string>();

        public static void Initialize(string appKey)
        {
            IsInitialized = true;
            Console.WriteLine("[ads] initialized " + appKey);
        }

        public static void Load(AdType type, string placement)
        {
            bool ok = IsInitialized;
            if (ok) loaded.Add(Key(type, placement));
            Console.WriteLine("[ads] " + type + " '" + placement + "' " + (ok ? "loaded" : "not loaded: SDK not initialized"));
        }

        public static bool IsReady(AdType type, string placement)
        {
            return loaded.Contains(Key(type, placement));
        }

        public static void Show(AdType type, string placement, Action<ShowResult> onClosed)
        {
            ShowResult result;
            if (!loaded.Remove(Key(type, placement)))
                result = ShowResult.Failed;
            else
            {
                result = type == AdType.Rewarded && SkipRewarded ? ShowResult.Skipped : ShowResult.Finished;
                ShownAds.Add(Key(type, placement));
                Console.WriteLine("[ads] showing " + type + " '" + placement + "'");
            }
            Console.WriteLine("[ads] " + type + " '" + placement + "' closed: " + result);
            if (onClosed != null) onClosed(result);
        }

        private static string Key(AdType type, string placement) { return type + ":" + placement; }
    }
}
