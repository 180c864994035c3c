// Stands for the Google Mobile Ads Unity plugin's AdRequest (namespace GoogleMobileAds.Api).
// Plain stand-in: a request carries nothing; new AdRequest.Builder().Build() makes one.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for an ad, made by AdRequest.Builder.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        /// <summary>
        /// Makes AdRequests.
        /// </summary>
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
