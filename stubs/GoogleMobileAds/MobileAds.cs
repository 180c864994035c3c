// Stands for the Google Mobile Ads (AdMob) Unity plugin's MobileAds (namespace GoogleMobileAds.Api).
// Plain stand-in: Initialize does nothing; no ad network is reached.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The ads SDK's entry point.
    /// </summary>
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing: the stand-in needs no set-up before ads are requested.
        /// </summary>
        public static void Initialize(string appId)
        {
        }
    }
}
