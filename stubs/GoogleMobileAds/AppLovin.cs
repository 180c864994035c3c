// Stands for the Google Mobile Ads AppLovin mediation adapter's AppLovin (namespace
// GoogleMobileAds.Api.Mediation.AppLovin).
// Plain stand-in: Initialize does nothing; no mediation network is reached.

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    /// <summary>
    /// The AppLovin mediation adapter.
    /// </summary>
    public static class AppLovin
    {
        /// <summary>
        /// Does nothing.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
