/*
 * Exposes three persistent switches stored in PlayerPrefs as 1 or 0. SFX and Vibrate default to
 * on, and RemoveAds defaults to off. Setting SFX also updates SoundMgr immediately.
 */
using RendalioRes;
using UnityEngine;

namespace Dalronor.Game
{
    public class SettingMgr : RSSingleton<SettingMgr>
    {
        public bool SFX
        {
            get { return PlayerPrefs.GetInt("setting_sfx", 1) == 1; }
            set
            {
                PlayerPrefs.SetInt("setting_sfx", value ? 1 : 0);
                // Pushed straight to SoundMgr so that the change takes effect without waiting for
                // Resume.
                SoundMgr.Instance.SetSfxEnable(value);
            }
        }

        public bool Vibrate
        {
            get { return PlayerPrefs.GetInt("setting_vibrate", 1) == 1; }
            set { PlayerPrefs.SetInt("setting_vibrate", value ? 1 : 0); }
        }

        public bool RemoveAds
        {
            get { return PlayerPrefs.GetInt("key_remove_ads", 0) == 1; }
            set { PlayerPrefs.SetInt("key_remove_ads", value ? 1 : 0); }
        }

        public void ClearData()
        {
            // Resets level progress and clears RemoveAds; SFX and Vibrate keep their values.
            GameMgr.Instance.ClearData();
            RemoveAds = false;
        }
    }
}
