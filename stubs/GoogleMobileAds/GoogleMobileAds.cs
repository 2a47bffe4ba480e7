// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an ad service, not rebuilt.
// No ad is ever fetched or drawn: LoadAd reports "loaded" at once (OnAdLoaded, synchronously),
// a reward video's Show runs opening, started, rewarded and closed in that order, and banner,
// interstitial and native ads print through Debug.Log what they show, hide or destroy ("[Ads] ...").
// Only the members that src/ (GPGSMng.cs) uses.
using System;
using UnityEngine;

// Events that src/ subscribes to but a stand-in never raises (load failures, leaving the app).
#pragma warning disable 0067

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        Center
    }

    public class AdSize
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        // A banner as wide as the screen; 0 x 0 stands for "smart" here. A new object each time, so no static state.
        public static AdSize SmartBanner
        {
            get { return new AdSize(0, 0); }
        }
    }

    // An ad request carries nothing here: test devices are accepted and ignored.
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    // What the ads here share: the unit id, the events GPGSMng subscribes to, and a printed line for each thing done.
    public abstract class Ad
    {
        private readonly string kind;
        protected string adUnitId;
        protected bool loaded;

        protected Ad(string kind, string adUnitId)
        {
            this.kind = kind;
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Print(string what)
        {
            Debug.Log("[Ads] " + kind + " " + what + " (" + adUnitId + ")");
        }

        // Loading always succeeds at once.
        protected void Load(string what)
        {
            loaded = true;
            Print(what);
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        protected void Raise(bool opening)
        {
            EventHandler<EventArgs> handler = opening ? OnAdOpening : OnAdClosed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            Print("destroyed");
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId)
        {
        }

        // A loaded banner is on screen.
        public void LoadAd(AdRequest request) { Load("shown"); }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId)
        {
        }

        public void LoadAd(AdRequest request) { Load("loaded"); }
        public bool IsLoaded() { return loaded; }

        // Shows the ad (it is used up) and closes it at once.
        public void Show()
        {
            if (!loaded)
            {
                Print("not shown: not loaded");
                return;
            }
            loaded = false;
            Print("shown");
            Raise(false);
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        // Plain static field, created on first use (the host resets it to null at each launch).
        private static RewardBasedVideoAd instance;

        private RewardBasedVideoAd() : base("reward video", null)
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load("loaded");
        }

        public bool IsLoaded() { return loaded; }

        // Plays the whole video at once: opening, started, rewarded, closed. It is used up until LoadAd again.
        public void Show()
        {
            if (!loaded)
            {
                Print("not shown: not loaded");
                return;
            }
            loaded = false;
            Print("shown");
            Raise(true);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            Print("watched to the end: rewarded");
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
            Print("closed");
            Raise(false);
        }
    }

    public class NativeExpressAdView : Ad
    {
        public NativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position) : base("native ad", adUnitId)
        {
        }

        public void LoadAd(AdRequest request) { Load("loaded"); }
        public void Show() { Print("shown"); }
        public void Hide() { Print("hidden"); }
    }
}
