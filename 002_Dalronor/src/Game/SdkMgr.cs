/*
 * Starts two SDKs and ties them to game events. Init sets up BuglyAgent, tagging its scene with
 * the level on each mission start, then registers the Polymer.UPSDK callbacks and starts the ad
 * SDK. Interstitial and reward ads pause the game while open and resume it afterwards, and a
 * granted skip reward advances the level. When the ad SDK reports it is initialized, reward
 * readiness, remove-ads purchases and the bottom banner are wired up. From level 6 on, a counter
 * shows an interstitial on most fourth level completions.
 */
using RendalioRes;
using System;
using UnityEngine;

namespace Dalronor.Game
{
    public class SdkMgr : RSSingleton<SdkMgr>
    {
        /// <summary>
        /// Ad placement ids; UPSDK_OnRewardGiven compares against GAME_SKIP_AD to decide whether to
        /// skip.
        /// </summary>
        private const string GAME_BOTTOM_AD = "game_bottom_ad";
        private const string GAME_LEVEL_AD = "game_level_ad";
        private const string GAME_SKIP_AD = "game_skip_ad";

        /// <summary>
        /// AdsStatusHandler receives whether ads are active; RewardEnableHandler receives reward
        /// video readiness.
        /// </summary>
        public Action<bool> AdsStatusHandler;
        public Action<bool> RewardEnableHandler;

        /// <summary>
        /// Counts eligible finished levels since the last interstitial attempt.
        /// </summary>
        private int m_levelInc = 0;

        public void Init()
        {
            InitBugly();
            InitUPSDK();
        }

        private void InitBugly()
        {
            BuglyAgent.ConfigDebugMode(false);

            BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
            BuglyAgent.EnableExceptionHandler();
            BuglyAgent.PrintLog(LogSeverity.LogInfo, "[SdkMgr] Bugly Init", new object[] { });
            // Reports are keyed by device model instead of a per-user id.
            BuglyAgent.SetUserId(SystemInfo.deviceModel);

            GameMgr.Instance.MissionStartHandler += () =>
            {
                // Tags later reports with the level that just started.
                BuglyAgent.SetScene(GameMgr.Instance.Level);
            };
        }

        public void SetScene(int sceneId)
        {
            BuglyAgent.SetScene(sceneId);
        }


        public bool IsAdsEnable { get; private set; }

        public bool RewardEnable { get; private set; }

        private void InitUPSDK()
        {
            Polymer.UPSDK.UPSDKInitFinishedCallback = UPSDK_OnInitFinished;
            Polymer.UPSDK.UPInterstitialDidCloseCallback = UPSDK_OnInterstitialDidClose;
            Polymer.UPSDK.UPInterstitialWillShowCallback = UPSDK_OnInterstitialWillShow;
            Polymer.UPSDK.UPRewardWillOpenCallback = UPSDK_OnRewardWillOpen;
            Polymer.UPSDK.UPRewardDidCloseCallback = UPSDK_OnRewardDidClose;
            Polymer.UPSDK.UPRewardDidGivenCallback = UPSDK_OnRewardGiven;

            string ret = Polymer.PolyBaseApi.initPolyAdSDK((int)Polymer.PolyBaseApi.PlaformType.OfficeWebSite);
            Debug.Log("initPolyAdSDK ====> " + ret);


            GameMgr.Instance.MissionCompleteFinishedHandler += () =>
            {
                // Nothing is counted when ads are removed or Level is below 6. Example: finishing
                // levels 6, 7, 8 and 9 brings the counter to 4 on the last one, which resets it.
                if(SettingMgr.Instance.RemoveAds) { return; }
                if (GameMgr.Instance.Level < 6) { return; }

                m_levelInc++;
                if (m_levelInc >= 4)
                {
                    m_levelInc = 0;
                    // Random.Range over floats includes both ends, so the ad shows on about 95
                    // percent of attempts.
                    if(UnityEngine.Random.Range(0f, 1f) <= 0.95f)
                    {
                        ShowGameLevelAd();
                    }
                }
            };
            
        }

        private void UPSDK_OnRewardWillOpen(string placeId, string msg)
        {
            Debug.Log("===> UPSDK_OnRewardWillOpen Callback at: " + placeId);
            // Pauses input and SFX while the reward ad is open.
            GameMgr.Instance.Pause();
        }

        private void UPSDK_OnRewardDidClose(string placeId, string msg)
        {
            Debug.Log("===> UPSDK_OnRewardWillOpen Callback at: " + placeId);
            GameMgr.Instance.Resume();
        }

        private void UPSDK_OnRewardGiven(string placeId, string msg)
        {
            Debug.Log("===> actionForSdkRewardDidGiven Callback at: " + placeId);
            // Only the skip placement advances the level; other reward placements are ignored.
            if (placeId == GAME_SKIP_AD)
            {
                GameMgr.Instance.SkipLevel();
            }
        }

        private void UPSDK_OnInitFinished(bool result, string msg)
        {

            // Tracks reward video readiness from the load success and failure callbacks.
            Polymer.PolyBaseApi.setRewardVideoLoadCallback((cpPlaceId, msg2) => {
                Debug.Log("[SdkMgr] Reward: enable");
                RewardEnable = true;
                RewardEnableHandler?.Invoke(true);
            }, (cpPlaceId, msg2) => {
                Debug.Log("[SdkMgr] Reward: disable");
                RewardEnable = false;
                RewardEnableHandler?.Invoke(false);
            });

            // Subscribed only after the ad SDK finishes initializing. On success, ads are switched
            // off, the banner is removed and RemoveAds is saved.
            IapMgr.Instance.BuyProductHandler_RemoveAds += (success) =>
            {
                IsAdsEnable = !success;
                AdsStatusHandler?.Invoke(IsAdsEnable);
                if (success)
                {
                    RemoveGameBottomBanner();
                    SettingMgr.Instance.RemoveAds = true;
                }
            };

            // The saved RemoveAds setting decides whether the banner is shown at startup.
            if (!SettingMgr.Instance.RemoveAds)
            {
                IsAdsEnable = true;
                AdsStatusHandler?.Invoke(IsAdsEnable);
                ShowGameBottomBanner();
            }
            else
            {
                IsAdsEnable = false;
                AdsStatusHandler?.Invoke(IsAdsEnable);
            }

            Debug.Log("===> UPSDK_OnInitFinished Callback r: " + result.ToString() + ", msg: " + msg);
        }


        private void UPSDK_OnInterstitialWillShow(string placeId, string msg)
        {
            Debug.Log("===> UPSDK_OnInterstitialWillShow Callback at: " + placeId);
            GameMgr.Instance.Pause();
        }

        private void UPSDK_OnInterstitialDidClose(string placeId, string msg)
        {
            Debug.Log("===> UPSDK_OnInterstitialDidClose Callback at: " + placeId);
            GameMgr.Instance.Resume();
        }

        public void ShowGameBottomBanner()
        {
            Debug.LogFormat("[SdkMgr] ShowGameBottomBanner() - id={0}", GAME_BOTTOM_AD);
            Polymer.PolyBaseApi.showBannerAdAtBottom(GAME_BOTTOM_AD);
        }

        public void RemoveGameBottomBanner()
        {
            Debug.Log("[SdkMgr] RemomveGameBottomBanner()");
            Polymer.PolyBaseApi.removeBannerAdAt(GAME_BOTTOM_AD);
        }

        public void ShowGameLevelAd()
        {
            Polymer.PolyBaseApi.showInterstitialAd(GAME_LEVEL_AD);
        }

        public bool IsSkipAdReady()
        {
            return Polymer.PolyBaseApi.isRewardReady();
        }

        public void ShowSkipAd()
        {
            // Shows nothing when no reward ad is ready.
            if (Polymer.PolyBaseApi.isRewardReady())
            {
                Polymer.PolyBaseApi.showRewardAd(GAME_SKIP_AD);
            }
        } 
    }
}
