/*
 * Runs the settings panel. It mirrors SettingMgr's SFX and vibrate flags in toggles and icons and
 * writes changes back. It also offers clearing data, restoring purchases where the store allows
 * it, and a level jump shown only in GmMode. Awake wires every control once and hides the panel,
 * and Close hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

using RendalioRes;
using Dalronor.Game;

namespace Dalronor.UI
{
    public class UIPanelSetting : MonoBehaviour
    {
        [Header("SFX Setting")]
        public Toggle ToggleSFX;
        public Image ImgSFX;
        public Sprite SFX_ON;
        public Sprite SFX_OFF;

        [Header("Vibrate Setting")]
        public Toggle ToggleVibrate;
        public Image ImgVibrate;
        public Sprite VIBRATE_ON;
        public Sprite VIBRATE_OFF;

        [Header("Clear Data")]
        public Button BtnClearData;
        public Button BtnRestorePurchases;

        [Header("GM")]
        public Text TxtJumpLevel;
        public Button BtnJumpLevel;

        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        void Awake()
        {
            // The panel starts hidden, and Close and the level jump hide it the same way.
            this.gameObject.SetActive(false);

            // SFX
            ToggleSFX.isOn = RSSingleton<SettingMgr>.Instance.SFX;
            // isOn is set before the listener is added, so loading the saved value neither writes
            // it back nor plays the toggle sound.
            ToggleSFX.onValueChanged.AddListener(OnToggleChangeSFX);
            ImgSFX.sprite = (ToggleSFX.isOn ? SFX_ON : SFX_OFF);

            // Vibrate
            ToggleVibrate.isOn = RSSingleton<SettingMgr>.Instance.Vibrate;
            ToggleVibrate.onValueChanged.AddListener(OnToggleChangeVibrate);
            ImgVibrate.sprite = (ToggleVibrate.isOn ? VIBRATE_ON : VIBRATE_OFF);

            // Clear Data
            BtnClearData.onClick.AddListener(OnClearData);

            // Restore purchases
            if (RSSingleton<IapMgr>.Instance.CanRestorePurchases())
            {
                // The restore button is shown and wired only when IapMgr reports that restoring is
                // possible.
                BtnRestorePurchases.gameObject.SetActive(true);
                BtnRestorePurchases.onClick.AddListener(OnRestorePurchases);
            }
            else
            {
                BtnRestorePurchases.gameObject.SetActive(false);
            }

            // Debug Mode
            OnGmModeChange(RSUnitySingleton<GameMgr>.Instance.GmMode);
            // Applying the current GmMode first and then subscribing keeps the jump controls
            // correct now and after later changes; OnDestroy removes the subscription.
            RSUnitySingleton<GameMgr>.Instance.GmModeChangeHandler += OnGmModeChange;
            BtnJumpLevel.onClick.AddListener(OnClickJumpLevel);

        }

        void OnDestroy()
        {
            RSUnitySingleton<GameMgr>.Instance.GmModeChangeHandler -= OnGmModeChange;
        }

        void OnClickJumpLevel()
        {
            int value;
            if (!int.TryParse(this.TxtJumpLevel.text, out value)) return;
            if (value == 0) return;

            // Non-numbers and 0 are skipped above. The input is 1-based and its sign is dropped,
            // so 5 and -5 both load index 4.
            value = Mathf.Abs(value) - 1;
            RSUnitySingleton<GameMgr>.Instance.LoadLevel(value, -1);
            this.gameObject.SetActive(false);
        }

        void OnGmModeChange(bool enable)
        {
            this.TxtJumpLevel.gameObject.SetActive(enable);
            this.BtnJumpLevel.gameObject.SetActive(enable);
        }

        void OnClickSettingToggle()
        {
            RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.Button_Toggle);
        }

        void OnClickSettingBtn()
        {
            RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.Button_Generic);
        }

        void OnToggleChangeSFX(bool isOn)
        {
            ImgSFX.sprite = (isOn ? SFX_ON : SFX_OFF);
            RSSingleton<SettingMgr>.Instance.SFX = isOn;
            // Each toggle handler updates its icon, stores the value in SettingMgr, and plays the
            // toggle sound; for SFX, the sound plays after the new setting is stored.
            OnClickSettingToggle();
        }

        void OnToggleChangeVibrate(bool isOn)
        {
            ImgVibrate.sprite = (isOn ? VIBRATE_ON : VIBRATE_OFF);
            RSSingleton<SettingMgr>.Instance.Vibrate = isOn;
            OnClickSettingToggle();
        }

        void OnClearData()
        {
            OnClickSettingBtn();
            RSSingleton<SettingMgr>.Instance.ClearData();
            // ClearData runs first, then ReloadLevel, the same call App makes at startup, and the
            // panel closes last.
            RSUnitySingleton<GameMgr>.Instance.ReloadLevel();
            Close();
        }

        void OnRestorePurchases()
        {
            OnClickSettingBtn();
            RSSingleton<IapMgr>.Instance.RestorePurchases();
        }
    }
}
