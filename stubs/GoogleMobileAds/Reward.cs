// Stands for the Google Mobile Ads Unity plugin's Reward (namespace GoogleMobileAds.Api).
// Plain stand-in: the reward a shown rewarded video reports; the stand-in reports type "reward",
// amount 1.

using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The reward for watching a rewarded video.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }
}
