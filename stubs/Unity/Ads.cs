// Stand-ins for the ad and analytics services: Unity Ads (UnityEngine.Advertisements), AdMob interstitials
// (GoogleMobileAds.Api), Google Analytics (GoogleAnalyticsV3), Unity's crash reporting (UnityEngine.CrashLog)
// and UnityEngine.Analytics. None is rebuilt: an ad shown or an event logged is printed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>The viewer: a video is ready and watched to the end, unless a test says otherwise.</summary>
        public static bool videoReady = true;
        public static ShowResult viewerResult = ShowResult.Finished;

        public static bool IsReady() { return videoReady; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("video ad: " + viewerResult);
            options.resultCallback(viewerResult);
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>The game only imports this namespace.</summary>
    public static class Analytics { }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string appId, string version, string token) { }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>An ad is shown once: after that, or once destroyed, it loads no other.</summary>
    public class InterstitialAd
    {
        readonly string unitId;
        bool loaded, used;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request) { loaded = !used; }

        public bool IsLoaded() { return loaded; }

        /// <summary>The viewer closes the ad at once.</summary>
        public void Show()
        {
            loaded = false;
            used = true;
            Console.WriteLine("interstitial ad: " + unitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; used = true; }
    }
}

public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
    public void LogEvent(string category, string action, string label, long value)
    {
        Console.WriteLine("analytics: " + category + " " + action + " " + label + " " + value);
    }

    public void LogScreen(string title)
    {
        Console.WriteLine("analytics screen: " + title);
    }
}
