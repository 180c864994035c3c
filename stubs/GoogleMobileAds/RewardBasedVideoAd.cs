// Stands for the Google Mobile Ads Unity plugin's RewardBasedVideoAd (namespace GoogleMobileAds.Api).
// Plain stand-in: a video loads at once (LoadAd raises OnAdLoaded before it returns); Show, when
// one is loaded, unloads it and at the next frame raises OnAdOpening, OnAdStarted, OnAdRewarded
// and OnAdClosed. No ad is fetched or played, and loading never fails nor leaves the application.

using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The one rewarded video of the application.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;

        private bool _loaded;

        // OnAdFailedToLoad and OnAdLeavingApplication are never raised by the stand-in.
#pragma warning disable 0067
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 0067

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RewardBasedVideoAd();
                }

                return _instance;
            }
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// Loads a video at once and raises OnAdLoaded.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing unless a video is loaded. Otherwise the video is no longer loaded, and its
        /// events are raised at the next frame, in the order a watched video gives them.
        /// </summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }

            _loaded = false;
            AdEventQueue.Post(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
            AdEventQueue.Post(() => OnAdStarted?.Invoke(this, EventArgs.Empty));
            AdEventQueue.Post(() => OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }));
            AdEventQueue.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
