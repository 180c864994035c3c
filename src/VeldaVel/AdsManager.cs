using System;
using VeldaVel;
using GoogleMobileAds.Api;
using Wellador;
using RSG;
using SceneSwitcher = VeldaVel.SceneSwitcher;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SceneManager = Wellador.SceneManager;

namespace VeldaVel
{
    /// <summary>
    /// Shows AdMob rewarded videos and interstitials. One cooldown, _currentTimer in seconds, is
    /// shared by both ad kinds, so showing either one blocks the other until it runs out.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        //Production
        private const string idAppAndroid = "YOUR_ADMOB_APP_ID_ANDROID";
        private const string idAppIos = "YOUR_ADMOB_APP_ID_IOS";
        
        /// <summary>
        /// These are the public AdMob sample ad unit IDs. They always serve test ads and are not
        /// read anywhere in this class.
        /// </summary>
        private const string idInterstitialAndroidDebug = "ca-app-pub-3940256099942544/1033173712";
        private const string idRewardedAndroidDebug = "ca-app-pub-3940256099942544/5224354917";
        private const string idInterstitialIosDebug = "ca-app-pub-3940256099942544/4411468910";
        private const string idRewardedIosDebug = "ca-app-pub-3940256099942544/1712485313";
        
        private const string idInterstitialAndroid = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ANDROID";
        private const string idRewardedAndroid = "YOUR_ADMOB_REWARDED_UNIT_ID_ANDROID";
        private const string idInterstitialIos = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_IOS";
        private const string idRewardedIos = "YOUR_ADMOB_REWARDED_UNIT_ID_IOS";
        
        private const string idTestDevice = "YOUR_TEST_DEVICE_ID";
        
        /// <summary>
        /// The ID fields hold the iOS values in iOS builds and the Android values otherwise. Start
        /// only skips initialization when _appId is null, which these never are.
        /// </summary>
#if UNITY_IOS
        private string _appId  = idAppIos;
        private string _rewardedAdUnitId  = idRewardedIos;
        private string _interstitialAdUnitId = idInterstitialIos;
#else
        private string _appId  = idAppAndroid;
        private string _rewardedAdUnitId  = idRewardedAndroid;
        private string _interstitialAdUnitId = idInterstitialAndroid;
#endif

        private InterstitialAd _interstitial;
        private RewardBasedVideoAd _rewardBasedVideo;
        private float _currentTimer;
        /// <summary>
        /// This holds the reward callback for the video that is showing now. It is set only when
        /// Show() is actually called, and it is cleared after it fires once.
        /// </summary>
        private UnityAction _toCallOnRewarded;
        /// <summary>
        /// This is a one-shot callback run on the next rewarded-video load event. Each ShowVideoAd
        /// call overwrites it, even when no video was shown.
        /// </summary>
        private UnityAction _toCallOnVideoLoaded;
        /// <summary>
        /// These flags mirror the SDK load events. They gate the Request* methods so a second load
        /// is not started while an ad is already loaded.
        /// </summary>
        private bool _rewardBasedVideoLoaded;
        private bool _interstitialLoaded;
        /// <summary>
        /// This drives the 60-second retry delays after failed loads. It only advances because
        /// Update calls _promiseTimer.Update each frame.
        /// </summary>
        private PromiseTimer _promiseTimer;

        public bool HasLoadedVideo()
        {
            return _rewardBasedVideoLoaded;
        }

        public bool HasLoadedInterstitial()
        {
            return _interstitialLoaded;
        }
        
        /// <summary>
        /// overrideTimer bypasses only the cooldown. forceEvenIfDisabled bypasses only the player's
        /// ads-disabled option. A disabled component always returns false.
        /// </summary>
        public bool CanShowVideoAd(bool overrideTimer = false, bool forceEvenIfDisabled = false)
        {
            if (!enabled)
            {
                DebugOverlay.Log("enabled set to false!");
                return false;
            }

            if (!forceEvenIfDisabled &&
                Game.GetComponent<Player>().gameOptions.areAdsDisabled)
            {
                DebugOverlay.Log("Ads are disabled. Purchased gems before.");

                return false;
            }
            
            if (!overrideTimer && _currentTimer > 0)
            {
                DebugOverlay.Log("AdsManager: Timer is not done. Cannot show ad.");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Unlike CanShowVideoAd, this has no way to force past the ads-disabled option.
        /// </summary>
        public bool CanShowInterstitial(bool overrideTimer = false)
        {
            if (!enabled ||
                Game.GetComponent<Player>().gameOptions.areAdsDisabled)
            {
                return false;
            }
            
            if (!overrideTimer && _currentTimer > 0)
            {
                DebugOverlay.Log("AdsManager: Timer is not done. Cannot show ad.");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// This offers a rewarded video for globalConfig.adRewardGems gems. If no video is loaded
        /// it falls back to an interstitial, which gives no reward and opens no prompt.
        /// </summary>
        public void PromptVideoAd(bool overrideTimer = false)
        {
            if (!CanShowVideoAd(overrideTimer))
            {
                return;
            }


            if (!HasLoadedVideo())
            {
                if (CanShowInterstitial(overrideTimer))
                {
                    ShowInterstitial(overrideTimer);
                    // This unloads any notification scene that was already open, since the
                    // interstitial takes over the screen.
                    SceneManager.UnloadScene("NotificationScene");
                }

                return;
            }
            
            // The amount is captured once here, so the gems granted always match the number shown
            // in the prompt, even if the config changes before the reward arrives.
            var rewardAmount = Game.instance.globalConfig.adRewardGems;
            
            // The gems are added only when the player dismisses the success dialog, not when the
            // SDK reports the reward.
            UnityAction toCallOnRewarded = delegate
            {
                var player = Game.GetComponent<Player>();
                player.currentGemCount += (uint) rewardAmount;
                Player.Save(player);
            };      
            
            var ids = new string[] { "UI_WATCH_AD_HEADER", "UI_WATCH_AD_MESSAGE", "UI_YES", "UI_NO" }; 
            var variables = new LocalizationVariables[] { null, new LocalizationVariables(rewardAmount.ToString()), null, null };
            NotificationScene.LocalizeThenCreateAndShow(ids, variables,
                //watch ad button
                delegate
                {
                    ShowVideoAd(
                        delegate
                        {
                            var sfxManager = Game.GetComponent<SfxManager>();
                            var clip = sfxManager.GetPreloadedSfx(SfxList.TREASURE_MEDIUM);                            
                            
                            // This reuses the captured ids and variables arrays from the outer
                            // prompt. They are replaced here for the success dialog.
                            ids = new string[] { "UI_WATCH_SUCCESS_HEADER", "UI_WATCH_SUCCESS_MESSAGE", "UI_OK" };
                            variables =  new LocalizationVariables[] { null, new LocalizationVariables(rewardAmount.ToString()), null };
                            NotificationScene.LocalizeThenCreateAndShow(ids, variables, 
                                //reward acknowledge button
                                delegate
                                {
                                    SceneManager.UnloadScene("NotificationScene");
                                    toCallOnRewarded();  
                                }, 
                                null, 
                                null, 
                                clip);
                        }, null, overrideTimer);
                    // This closes the confirmation dialog right after the video is shown. The
                    // success dialog is created later, from the reward event.
                    SceneManager.UnloadScene("NotificationScene");
                }, 
                //okay button
                delegate
                {
                    SceneManager.UnloadScene("NotificationScene");
                }
            );
        }


        /// <summary>
        /// The cooldown starts only when a loaded video is actually shown, set to adGapMinutes * 60
        /// seconds. For example, 3 minutes gives 180. If the video is not loaded, the reward
        /// callback is dropped and only toCallOnLoaded is kept.
        /// </summary>
        public void ShowVideoAd(UnityAction toCallOnRewarded, UnityAction toCallOnLoaded = null, bool overrideTimer = false, bool forceEvenIfDisabled=false)
        {
            if (!CanShowVideoAd(overrideTimer, forceEvenIfDisabled))
            {
                return;
            }
            
            if(_rewardBasedVideo.IsLoaded())
            {
                _rewardBasedVideo.Show();
                // The flag is cleared right away so RequestRewardBasedVideo can load the next ad
                // when the close event fires.
                _rewardBasedVideoLoaded = false;
				_currentTimer = Game.instance.globalConfig.adGapMinutes * 60;
                _toCallOnRewarded = toCallOnRewarded;
            }
            
            _toCallOnVideoLoaded = toCallOnLoaded;
        }

        public void ShowInterstitial(bool overrideTimer = false)
        {
            if (!CanShowInterstitial(overrideTimer))
            {
                return;
            }
            
            // _interstitial is null between a close and the next request, so it must be checked
            // before IsLoaded.
            if(_interstitial != null && _interstitial.IsLoaded())
            {
                _interstitial.Show();
                _currentTimer = Game.instance.globalConfig.adGapMinutes * 60;
            }
        }

        /// <summary>
        /// A fresh InterstitialAd object is built on every request, because HandleOnAdClosed drops
        /// the old one. Handlers are attached to each new instance.
        /// </summary>
        public void RequestInterstitial()
        {        
            if (!enabled || _interstitialLoaded)
            {
                return;
            }
            
            string adUnitId = _interstitialAdUnitId;
            
            //interstitial ad
            _interstitial = new InterstitialAd(adUnitId);
            
            // Called when an ad request has successfully loaded.
            _interstitial.OnAdLoaded += HandleOnAdLoaded;
            // Called when an ad request failed to load.
            _interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            // Called when an ad is shown.
            _interstitial.OnAdOpening += HandleOnAdOpened;
            // Called when the ad is closed.
            _interstitial.OnAdClosed += HandleOnAdClosed;
            // Called when the ad click caused the user to leave the application.
            _interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            AdRequest request;

            request = new AdRequest.Builder().Build();


            DebugOverlay.Log("AdsManager: Interstitial: Starting as a NON-test Device.");
            DebugOverlay.Log("AdsManager: adUnitId is " + adUnitId);
            _interstitial.LoadAd(request);            
        }

        public void RequestRewardBasedVideo()
        {
            // Skipped while a video is still loaded. RewardBasedVideoAd is a singleton, so its
            // handlers are attached once in Start and not here.
            if (!enabled || _rewardBasedVideoLoaded)
            {
                return;
            }
            
            string adUnitId = _rewardedAdUnitId;            
            
            AdRequest request;
                DebugOverlay.Log("AdsManager: Rewarded: Starting as a NON-test Device.");
                DebugOverlay.Log("AdsManager: adUnitId is " + adUnitId);
            
            request = new AdRequest.Builder().Build();
            
            _rewardBasedVideo.LoadAd(request, adUnitId);
        }

        private void Start()
        {
            DebugOverlay.Log("Attempting to start Ads Manager");
            
            string appId = _appId;
            // _appId holds a constant, so this branch is taken only if that assignment is changed
            // to null.
            if (appId == null)
            {
                DebugOverlay.Log("AdsManager: Not a supported platform for ads.");
                return;
            }

            DebugOverlay.Log("AdsManager: Initializing with appId " + appId);
            // MobileAds.Initialize must run before the first request. _promiseTimer is also
            // created only here, so failure retries stay off until Start runs.
            MobileAds.Initialize(appId);            
            _promiseTimer = new PromiseTimer();
            
            //get rewarded video singleton
            _rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Called when an ad request has successfully loaded.            
            _rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            _rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            _rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            _rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            _rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            _rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            
            // The first loads are started here. After that they are kept going by the close and
            // failure handlers.
            RequestRewardBasedVideo();
            RequestInterstitial();
        }

        private void Update()
        {
            if (_promiseTimer != null)
            {
                _promiseTimer.Update(Time.deltaTime);
            }
            
            // The cooldown counts down only while it is positive, and it is clamped to exactly 0
            // so later checks that use "> 0" see it as finished.
            if (_currentTimer <= 0)
            {
                return;
            }

            _currentTimer -= Time.deltaTime;

            if (_currentTimer <= 0)
            {
                _currentTimer = 0;
                DebugOverlay.Log("AdsManager: Timer reached 0.");
            }
        }
        
#region RewardBasedEvents

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video ad loaded.");
            _rewardBasedVideoLoaded = true;
            if (_toCallOnVideoLoaded != null)
            {
                _toCallOnVideoLoaded();
                _toCallOnVideoLoaded = null;
            }
        }

        /// <summary>
        /// After a failure, the load is retried after 60 seconds of game time. This repeats on
        /// every failure with no limit.
        /// </summary>
        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video ad failed: " + args.Message);

            if (_promiseTimer != null)
            {
                _promiseTimer.WaitFor(60).Then(
                    delegate
                    {
                        RequestRewardBasedVideo();              
                    });                
            }
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video ad opened.");
        }

        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video Ad started.");
        }

        /// <summary>
        /// The next video is requested on close. The loaded flag was already cleared in
        /// ShowVideoAd.
        /// </summary>
        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video Ad closed.");
            RequestRewardBasedVideo();
        }

        /// <summary>
        /// The SDK's reward type and amount are read but not used. The gem amount comes from the
        /// callback that was stored earlier.
        /// </summary>
        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            string type = args.Type;
            double amount = args.Amount;
            if (_toCallOnRewarded != null)
            {
                _toCallOnRewarded();
                _toCallOnRewarded = null;
            }
            
            DebugOverlay.Log("AdsManager: Video ad reward rewarded.");
        }

        private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Video ad left application.");
        }
        #endregion

        #region InterstitialEvents

        private void HandleOnAdLoaded(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Interstitial loaded.");
            _interstitialLoaded = true;
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            DebugOverlay.Log("AdsManager: Interstitial failed: " + args.Message);
            if (_promiseTimer != null)
            {
                _promiseTimer.WaitFor(60).Then(
                    delegate
                    {
                        RequestInterstitial();              
                    });                
            }
        }

        private void HandleOnAdOpened(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Interstitial opened.");
        }

        private void HandleOnAdClosed(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Interstitial closed.");
            // An interstitial can be shown only once, so the closed instance is dropped and a new
            // one is requested.
            _interstitial = null;
            _interstitialLoaded = false;
            RequestInterstitial();
        }

        private void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            DebugOverlay.Log("AdsManager: Interstitial leaving application.");
        }
   

        #endregion

        public void LogStatus()
        {
            DebugOverlay.Log("AdsManager: Ad Timer left " + _currentTimer);
            DebugOverlay.Log("AdsManager: Has loaded interstitial?" + HasLoadedInterstitial());
            DebugOverlay.Log("AdsManager: Has loaded video? " + HasLoadedVideo());
            DebugOverlay.Log("AdsManager: Solved quizzes count: " + QuizScene.solvedQuizzesCount);
            DebugOverlay.Log("AdsManager: Are ads disabled? " + Game.GetComponent<Player>().gameOptions.areAdsDisabled);
        }
    }
}
