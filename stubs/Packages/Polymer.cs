// Stand-in for the Polymer ad SDK (UPSDK, PolyBaseApi), an ad service that cannot be reached here:
// init calls back finished, a reward video is loaded and ready, an ad stays on screen for
// AdSeconds of game time and calls the game's callbacks in the order an ad does, and banners shown
// and removed are kept and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Polymer
{
    public class UPSDK
    {
        public static Action<bool, string> UPSDKInitFinishedCallback;
        public static Action<string, string> UPInterstitialWillShowCallback;
        public static Action<string, string> UPInterstitialDidCloseCallback;
        public static Action<string, string> UPRewardWillOpenCallback;
        public static Action<string, string> UPRewardDidGivenCallback;
        public static Action<string, string> UPRewardDidCloseCallback;
    }

    public class PolyBaseApi
    {
        public enum PlaformType
        {
            OfficeWebSite
        }

        public const float AdSeconds = 2f;

        private static readonly List<string> s_banners = new List<string>();

        /// <summary>
        /// The bottom banners on screen.
        /// </summary>
        public static IReadOnlyList<string> Banners { get { return s_banners; } }

        /// <summary>
        /// The ad on screen, or null.
        /// </summary>
        public static string ShowingAd { get; private set; }

        internal static void ResetAds()
        {
            s_banners.Clear();
            ShowingAd = null;
        }

        public static string initPolyAdSDK(int platform)
        {
            Debug.LogFormat("[Polymer] init platform={0}", (PlaformType)platform);
            UPSDK.UPSDKInitFinishedCallback?.Invoke(true, "init finished");
            return "ok";
        }

        public static void setRewardVideoLoadCallback(Action<string, string> success, Action<string, string> fail)
        {
            success?.Invoke("", "reward video loaded");
        }

        public static bool isRewardReady()
        {
            return true;
        }

        public static void showBannerAdAtBottom(string placeId)
        {
            if (!s_banners.Contains(placeId)) s_banners.Add(placeId);
            Debug.LogFormat("[Polymer] banner shown at bottom: {0}", placeId);
        }

        public static void removeBannerAdAt(string placeId)
        {
            s_banners.Remove(placeId);
            Debug.LogFormat("[Polymer] banner removed: {0}", placeId);
        }

        public static void showInterstitialAd(string placeId)
        {
            Show(placeId, UPSDK.UPInterstitialWillShowCallback, () => UPSDK.UPInterstitialDidCloseCallback?.Invoke(placeId, ""));
        }

        public static void showRewardAd(string placeId)
        {
            Show(placeId, UPSDK.UPRewardWillOpenCallback, () =>
            {
                UPSDK.UPRewardDidGivenCallback?.Invoke(placeId, "");
                UPSDK.UPRewardDidCloseCallback?.Invoke(placeId, "");
            });
        }

        private static void Show(string placeId, Action<string, string> open, Action close)
        {
            Debug.LogFormat("[Polymer] ad shown: {0}", placeId);
            ShowingAd = placeId;
            open?.Invoke(placeId, "");
            PlayerLoop.Invoke(AdSeconds, () =>
            {
                ShowingAd = null;
                Debug.LogFormat("[Polymer] ad closed: {0}", placeId);
                close();
            });
        }
    }
}
