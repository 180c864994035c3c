// Stands for the Google Mobile Ads Unity plugin's InterstitialAd (namespace GoogleMobileAds.Api).
// Plain stand-in: an interstitial loads at once (LoadAd raises OnAdLoaded before it returns);
// Show, when it is loaded, unloads it and at the next frame raises OnAdOpening and OnAdClosed.
// No ad is fetched or shown, and loading never fails nor leaves the application.

using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A full-screen ad for one ad unit.
    /// </summary>
    public class InterstitialAd
    {
        private bool _loaded;

        // OnAdFailedToLoad and OnAdLeavingApplication are never raised by the stand-in.
#pragma warning disable 0067
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 0067

        public InterstitialAd(string adUnitId)
        {
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// Loads the ad at once and raises OnAdLoaded.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing unless the ad is loaded. Otherwise it is no longer loaded, and its opening
        /// and closing are raised at the next frame.
        /// </summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }

            _loaded = false;
            AdEventQueue.Post(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
            AdEventQueue.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
