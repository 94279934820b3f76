// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no ad service here; it prints what it would show.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("[ads] initialize " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Console.WriteLine("[ads] load interstitial " + adUnitId);
        public void Show() => Console.WriteLine("[ads] show interstitial " + adUnitId);
    }

    public class BannerView { }

    public class CustomNativeEventArgs : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs { }
}
