/*
 * Logs analytics events and runs one AdMob interstitial ad. Awake registers the object as the
 * shared instance. For players who have not made a purchase, it also creates and loads the
 * interstitial. Events are sent through a Google Analytics component under the categories game, ad
 * and ui. MaybeShowAd shows the ad once it is loaded and enough time has passed, and each closed
 * ad is replaced by a freshly loaded one.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AnalyticsAndAdsAssistant : MonoBehaviour
{
    public static AnalyticsAndAdsAssistant main;

    const string _adUnitId = "ADMOB_INTERSTITIAL_UNIT_ID";

    public GoogleAnalyticsV3 anal;
    InterstitialAd inter;

    float lastShowAd;
    /// <summary>
    /// Seconds of game time that MaybeShowAd waits, counted both from startup and from the last
    /// time an ad was shown.
    /// </summary>
    float adInterval = 120;

    private void Awake()
    {
        main = this;

        // Purchasers never get an ad object, so inter stays null and MaybeShowAd never shows
        // anything.
        if(!GameModel.Instance.PurchaseMade)
        {
            inter = new InterstitialAd(_adUnitId);
            LoadAd();
            inter.OnAdClosed += Inter_OnAdClosed;
        }
    }

    private void Inter_OnAdClosed(object sender, EventArgs e)
    {
        // An interstitial is shown once, so the closed one is destroyed and a new one loads.
        inter.Destroy();
        inter = new InterstitialAd(_adUnitId);
        inter.OnAdClosed += Inter_OnAdClosed;
        LoadAd();
    }

    /// <summary>
    /// Only game events print a failure to the log; the ad, ui and screen variants swallow
    /// exceptions silently.
    /// </summary>
    public void LogGameEvent(string name, string parm, int val = 0)
    {
        try
        {
            anal.LogEvent("game", name, parm, val);
        }
        catch(Exception e)
        {
            Debug.Log("Analytics exception: " + e.ToString());
        }
    }

    public void LogAdEvent(string name, string parm, int val = 0)
    {
        try
        {
            anal.LogEvent("ad", name, parm, val);
        }
        catch
        { }
    }

    public void LogUIEvent(string name, string parm, int val = 0)
    {
        try
        {
            anal.LogEvent("ui", name, parm, val);
        }
        catch
        { }
    }

    public void LogScreen(string name)
    {
        try
        {
            anal.LogScreen("WordBrainiac " + name);
        }
        catch
        { }
    }

    public void MaybeShowAd()
    {
        // Example: with lastShowAd at 0, a call at 130 s shows the ad, and the next ad can come
        // only after 250 s.
        if(Time.time > adInterval && Time.time - lastShowAd > adInterval && inter!=null && inter.IsLoaded())
        {
            inter.Show();
            lastShowAd = Time.time;
            LogAdEvent("interstitial", "show");
        }
    }

    void LoadAd()
    {
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        inter.LoadAd(request);
    }
}
