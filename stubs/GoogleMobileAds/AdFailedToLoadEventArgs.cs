// Stands for the Google Mobile Ads Unity plugin's AdFailedToLoadEventArgs (namespace
// GoogleMobileAds.Api).
// Plain stand-in: the stand-in's ads never fail to load, so it never makes one.

using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Why an ad failed to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
