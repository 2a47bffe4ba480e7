// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an ad service, not rebuilt.
// No ad is ever fetched or drawn: LoadAd reports "loaded" at once (OnAdLoaded, synchronously),
// a reward video's Show runs opening, started, rewarded and closed in that order, and banner,
// interstitial and native ads print through Debug.Log what they show, hide or destroy ("[Ads] ...").
// Only the members that src/ (GPGSMng.cs) uses, plus IsShown on banner/native views for the host.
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

    public class BannerView
    {
        private string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // Host-only (not in the real SDK): whether the banner is on screen now.
        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsShown = true;
            Debug.Log("[Ads] banner shown (" + adUnitId + ")");
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            IsShown = true;
            Debug.Log("[Ads] banner shown (" + adUnitId + ")");
        }

        public void Hide()
        {
            IsShown = false;
            Debug.Log("[Ads] banner hidden (" + adUnitId + ")");
        }

        public void Destroy()
        {
            IsShown = false;
            Debug.Log("[Ads] banner destroyed (" + adUnitId + ")");
        }
    }

    public class InterstitialAd
    {
        private string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("[Ads] interstitial loaded (" + adUnitId + ")");
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Shows the ad (it is used up) and closes it at once.
        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[Ads] interstitial not shown: not loaded (" + adUnitId + ")");
                return;
            }
            loaded = false;
            Debug.Log("[Ads] interstitial shown (" + adUnitId + ")");
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            loaded = false;
            Debug.Log("[Ads] interstitial destroyed (" + adUnitId + ")");
        }
    }

    public class RewardBasedVideoAd
    {
        // Plain static field, created on first use (the host may reset it to null between tests).
        private static RewardBasedVideoAd instance;

        private string adUnitId;
        private bool loaded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = true;
            Debug.Log("[Ads] reward video loaded (" + adUnitId + ")");
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Plays the whole video at once: opening, started, rewarded, closed. It is used up until LoadAd again.
        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[Ads] reward video not shown: not loaded (" + adUnitId + ")");
                return;
            }
            loaded = false;
            Debug.Log("[Ads] reward video shown (" + adUnitId + ")");
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            Debug.Log("[Ads] reward video watched to the end: rewarded (" + adUnitId + ")");
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
            }
            Debug.Log("[Ads] reward video closed (" + adUnitId + ")");
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }

    public class NativeExpressAdView
    {
        private string adUnitId;

        public NativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // Host-only (not in the real SDK): whether the native ad is on screen now.
        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] native ad loaded (" + adUnitId + ")");
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            IsShown = true;
            Debug.Log("[Ads] native ad shown (" + adUnitId + ")");
        }

        public void Hide()
        {
            IsShown = false;
            Debug.Log("[Ads] native ad hidden (" + adUnitId + ")");
        }

        public void Destroy()
        {
            IsShown = false;
            Debug.Log("[Ads] native ad destroyed (" + adUnitId + ")");
        }
    }
}
