/*
 * Drives the menus through the scene. It finds buttons, toggles and texts by name, invokes them
 * and advances a second. It then reads PlayerPrefs, the ad state in PolyBaseApi, SettingMgr and
 * log lines. Switches such as UnityPurchasing.ApproveNextPurchase, Application.platform and
 * Random.InitState are set before the step that depends on them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Polymer;
using Dalronor.Game;

namespace Dalronor.Tests
{
    /// <summary>
    /// Header, settings, ads, purchases and crash reports, clicked as the start clicks them.
    /// </summary>
    public class UiTests : GameTest
    {
        [Fact]
        public void HeaderShowsTheLevelAndOpensAndClosesTheSettings()
        {
            StartGame(1);
            // Level index 1 shows as "LEVEL 2"; a second click on Setting closes the panel that
            // the first click opened.
            Assert.Equal("LEVEL 2", Find<Text>("LevelName").text);
            Click("Setting");
            Assert.True(Shown("PanelSetting"));
            Click("Setting");
            Assert.False(Shown("PanelSetting"));
        }

        [Fact]
        public void SkipShowsShakingAfterSixSecondsAndPlaysTheRewardAdToTheNextLevel()
        {
            StartGame(1);
            // The skip button is hidden at 4 s and shown by 6 s. 1.5 s later its rotation differs
            // from identity, which the start prints as shaking.
            PlayerLoop.Run(4);
            Assert.False(Shown("Skip"));
            PlayerLoop.Run(2);
            Assert.True(Shown("Skip"));
            PlayerLoop.Run(1.5f);
            Assert.NotEqual(Quaternion.identity, Find<Button>("Skip").transform.rotation);

            Click("Skip");
            // While the skip reward ad shows, a swipe leaves the player idle and sound effects are
            // turned off. After 1.5 s the ad has ended, level 2 is loaded, the skip button is gone
            // and swipes slide again.
            Assert.Equal("game_skip_ad", PolyBaseApi.ShowingAd);
            Swipe(0, 1, 0);
            Assert.Equal(Player.ActState.IDLE, Game.Player.State);
            Assert.Equal(1, Logged("SetSfxEnable() - enable=False"));
            PlayerLoop.Run(1.5f);

            Assert.Null(PolyBaseApi.ShowingAd);
            Assert.Equal(2, Game.Level);
            Assert.False(Shown("Skip"));
            Swipe(1, 0, 0);
            Assert.Equal(Player.ActState.SLIDING, Game.Player.State);
        }

        [Fact]
        public void RemoveAdsUnpaidBringsTheButtonBackAndPaidRemovesTheAds()
        {
            StartGame();
            // The first purchase is unpaid, so the button stays and RemoveAds stays false. After
            // ApproveNextPurchase, the next click removes the button and the banners and saves 1
            // under key_remove_ads.
            Click("ADS");
            Assert.True(Shown("ADS"));
            Assert.Equal(1, Logged("purchase p_remove_ads: unpaid"));
            Assert.False(SettingMgr.Instance.RemoveAds);

            UnityPurchasing.ApproveNextPurchase();
            Click("ADS");
            Assert.False(Shown("ADS"));
            Assert.Empty(PolyBaseApi.Banners);
            Assert.Equal(1, PlayerPrefs.GetInt("key_remove_ads"));
        }

        [Fact]
        public void SoundAndVibrateTogglesSaveSwapTheirIconsAndApply()
        {
            StartGame(1);
            Click("Setting");
            // Setting isOn calls the toggles' listeners directly. Each off saves 0 and swaps its
            // icon, and no toggle sound is logged while sound is off.
            Find<Toggle>("ToggleSFX").isOn = false;
            Find<Toggle>("ToggleVibrate").isOn = false;
            Assert.Equal(0, PlayerPrefs.GetInt("setting_sfx"));
            Assert.Equal(0, PlayerPrefs.GetInt("setting_vibrate"));
            Assert.Equal("icon_sfx_off", Find<Image>("ImgSFX").sprite.name);
            Assert.Equal("icon_vibrate_off", Find<Image>("ImgVibrate").sprite.name);
            Assert.Equal(1, Logged("PlayOneShot button_generic"));
            CompleteLevel();
            // A whole level completes with no further sound line and no vibration, so both
            // settings apply.
            Assert.Equal(1, Logged("PlayOneShot"));
            Assert.Equal(0, Handheld.VibrateCount);

            // Turning sound back on plays the toggle sound once.
            Find<Toggle>("ToggleSFX").isOn = true;
            Assert.Equal("icon_sfx_on", Find<Image>("ImgSFX").sprite.name);
            Assert.Equal(1, Logged("PlayOneShot button_toggle"));
        }

        [Fact]
        public void ClearDataGoesBackToLevelOneAndClearsRemoveAds()
        {
            // Saved before the start, so the game comes up with no banner, no ADS button and no
            // restore button.
            PlayerPrefs.SetInt("key_remove_ads", 1);
            StartGame(2);
            Assert.Empty(PolyBaseApi.Banners);
            Assert.False(Shown("ADS"));
            Click("Setting");
            Assert.False(Shown("BtnRestorePurchases"));
            // Clearing data returns to level 0 on map_001, clears RemoveAds and closes the
            // settings.
            Click("BtnClearData");

            Assert.Equal(0, Game.Level);
            Assert.Equal("map_001(Clone)", Game.GetMap().name);
            Assert.False(SettingMgr.Instance.RemoveAds);
            Assert.False(Shown("PanelSetting"));
        }

        [Fact]
        public void RestorePurchasesShowsOnAnIPhoneAndAsksTheStore()
        {
            // Set before StartGame, so the settings panel offers the restore button.
            Application.platform = RuntimePlatform.IPhonePlayer;
            StartGame();
            Click("Setting");
            Click("BtnRestorePurchases");
            Assert.Equal(1, Logged("[Purchasing] restore: nothing to restore"));
        }

        [Fact]
        public void SwipeSequenceTurnsGmModeOnAndTheLevelJumpTakesATypedLevel()
        {
            StartGame(1);
            // dir / 2 and dir % 2 give the swipe axis under integer truncation: 1 is up (0,1), -1
            // is down (0,-1), 2 is right (1,0) and -2 is left (-1,0). Three ups followed by down,
            // down, left, right, left, right leave GM mode off; the next run, with two ups, turns
            // it on.
            foreach (var dir in new[] { 1, 1, 1, -1, -1, -2, 2, -2, 2 }) Swipe(dir / 2, dir % 2);
            Assert.False(Game.GmMode);
            foreach (var dir in new[] { 1, 1, -1, -1, -2, 2, -2, 2 }) Swipe(dir / 2, dir % 2);
            Assert.True(Game.GmMode);

            Click("Setting");
            // "0" and "abc" leave the level at 1; "-3" then moves to level 2 and closes the
            // settings.
            foreach (var text in new[] { "0", "abc" })
            {
                Find<Text>("TxtJumpLevel").text = text;
                Click("BtnJumpLevel");
                Assert.Equal(1, Game.Level);
            }
            Find<Text>("TxtJumpLevel").text = "-3";
            Click("BtnJumpLevel");
            Assert.Equal(2, Game.Level);
            Assert.False(Shown("PanelSetting"));
        }

        [Fact]
        public void EveryFourthCompletedLevelFromLevelSevenShowsAnInterstitial()
        {
            // A fixed seed makes any random choice the same on every run.
            Random.InitState(7);
            StartGame(5);
            // Completes five levels starting at index 5. Each tap logs the next scene number, 6 to
            // 10, and the level ad is logged only once, after the last completion.
            for (int level = 6; level <= 10; level++)
            {
                Assert.Equal(0, Logged("ad shown: game_level_ad"));
                CompleteLevel();
                Tap();
                Assert.Equal(1, Logged("[Bugly] SetScene " + level));
            }
            Assert.Equal(1, Logged("ad shown: game_level_ad"));
            // Input is off just after the ad and is back 1 s later.
            Assert.False(InputController.Instance.EnableReact);
            PlayerLoop.Run(1);
            Assert.True(InputController.Instance.EnableReact);
        }
    }
}
