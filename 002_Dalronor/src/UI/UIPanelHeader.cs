/*
 * Drives the top bar: the level label, a settings toggle, a remove-ads purchase button and a
 * rewarded skip button. The ads button follows SdkMgr's ads state. The skip button appears once a
 * mission has run longer than m_skipShowDelay seconds and rewards are enabled. It hides on mission
 * start, on completion, or when rewards turn off. m_skipRequested remembers a pending show so that
 * a later reward-enabled event can reveal the button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Dalronor.Game;
using RendalioRes;

namespace Dalronor.UI
{
    public class UIPanelHeader : MonoBehaviour
    {
        public Button Setting;
        public Button Skip;
        public Button ADS;
        public GameObject PanelSetting;
        public Text LevelName;
        
        bool m_skipRequested;
        bool m_missionStart;
        float m_missionStartTime;
        float m_skipShowDelay = 6.0f;
        Tweener m_skipShakeRotationTweener;

        private void Awake()
        {
            Setting.onClick.AddListener(OnClickSetting);
            Skip.onClick.AddListener(OnSkip);
            Skip.gameObject.SetActive(false);
            ADS.gameObject.SetActive(RSSingleton<SdkMgr>.Instance.IsAdsEnable);
            ADS.onClick.AddListener(OnClickADS);
            RSSingleton<SdkMgr>.Instance.AdsStatusHandler += OnAdsStatusChange;
            RSSingleton<SdkMgr>.Instance.RewardEnableHandler += OnSkipBtnStatusChange;
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler += OnMissionStart;
            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler += OnMissionComplete;
        }

        private void OnDestroy()
        {
            RSSingleton<SdkMgr>.Instance.AdsStatusHandler -= OnAdsStatusChange;
            RSSingleton<SdkMgr>.Instance.RewardEnableHandler -= OnSkipBtnStatusChange;
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler -= OnMissionStart;
            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler -= OnMissionComplete;
        }

        private void OnAdsStatusChange(bool enable)
        {
            ADS.gameObject.SetActive(enable);
            Debug.LogFormat("OnAdsStatusChange() - enable={0}", enable);
        }

        private void OnSkipBtnStatusChange(bool enable)
        {
            // Hiding also clears m_skipRequested. While a mission runs, Update calls ShowSkip
            // again on each frame the button is hidden past the delay, which renews the request.
            if (enable && m_skipRequested)
            {
                ShowSkip();
            }
            else
            {
                HideSkip();
            }
        }

        public void ShowSkip()
        {
            m_skipRequested = true;

            // The request is recorded before this check, so the button can appear later through
            // OnSkipBtnStatusChange.
            if (!RSSingleton<SdkMgr>.Instance.RewardEnable) return;
            Skip.gameObject.SetActive(true);
            Skip.transform.rotation = Quaternion.identity;
            // Rotation is reset so that a killed shake leaves no tilt. The first tween shakes for
            // 2 s at strength 10, four times, after a 1 s delay. Its OnComplete starts an endless
            // loop of the same shake after a 10 s delay, stored in the same field so HideSkip can
            // kill it.
            m_skipShakeRotationTweener = Skip.transform.DOShakeRotation(2, 10, 10, 90, true).SetDelay(1).SetLoops(4).OnComplete(()=> {
                m_skipShakeRotationTweener = Skip.transform.DOShakeRotation(2, 10, 10, 90, true).SetDelay(10).SetLoops(-1);
            });
        }

        public void HideSkip()
        {
            m_skipRequested = false;
            Skip.gameObject.SetActive(false);
            m_skipShakeRotationTweener?.Kill();
            m_skipShakeRotationTweener = null;
        }

        private void OnClickHeadBtn()
        {
            RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.Button_Generic);
        }

        private void OnMissionStart()
        {
            HideSkip();
            // Level is shown one higher, so Level 0 displays LEVEL 1.
            LevelName.text = "LEVEL " + (RSUnitySingleton<GameMgr>.Instance.Level + 1);
            m_missionStart = true;
            m_missionStartTime = Time.time;
        }

        private void OnMissionComplete(Vector3Int lastPos)
        {
            m_missionStart = false;
            HideSkip();
        }

        private void OnClickSetting()
        {
            OnClickHeadBtn();
            PanelSetting.gameObject.SetActive(!PanelSetting.activeSelf);
        }

        private void OnClickADS()
        {
            OnClickHeadBtn();
            // The button is hidden at once, and AdsStatusHandler can show it again later.
            ADS.gameObject.SetActive(false);
            RSSingleton<IapMgr>.Instance.BuyProduct_RemoveAds();
        }

        private void OnSkipBtnDisable()
        {
            
        }

        private void OnSkip()
        {
            OnClickHeadBtn();
            RSSingleton<SdkMgr>.Instance.ShowSkipAd();
        }

        // Update is called once per frame
        void Update()
        {
            if(m_missionStart && !Skip.gameObject.activeSelf)
            {
                // Time.time is in seconds. With the default of 6, the skip button is requested
                // once more than six seconds have passed since mission start.
                if(Time.time - m_missionStartTime > m_skipShowDelay)
                {
                    ShowSkip();
                }
            }
        }
    }
}
