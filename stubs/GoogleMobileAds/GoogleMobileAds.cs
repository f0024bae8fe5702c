// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, AdMob): no ad network; an ad loads at
// once (OnAdLoaded raised inside LoadAd), shows and closes at once (on the next frame, as the player dismisses it), raising the events the game listens to.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public const int FullWidth = -1;

        public AdSize(int width, int height)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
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
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
        }

        // A loaded banner shows itself, as AdMob's does.
        public void LoadAd(AdRequest request)
        {
            IsShown = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public void Hide()
        {
            IsShown = false;
        }

        public void Destroy()
        {
            IsShown = false;
        }
    }

    // Not AdMob's API: the load and show the interstitial and the rewarded video share. LoadAd loads at once;
    // a shown ad closes on the next frame, as the player dismisses it.
    public abstract class FullScreenAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        private protected bool loaded;

        protected void Load()
        {
            loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            // The player closes it on the next frame
            UnityEngine.Host.NextFrame(() =>
            {
                Closing();
                if (OnAdClosed != null)
                {
                    OnAdClosed(this, EventArgs.Empty);
                }
            });
        }

        // On the frame the ad closes, just before OnAdClosed.
        protected virtual void Closing()
        {
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        internal static RewardBasedVideoAd instance;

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

        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        // The video plays through at once: rewarded, then closed, on the next frame.
        protected override void Closing()
        {
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward());
            }
        }
    }
}
