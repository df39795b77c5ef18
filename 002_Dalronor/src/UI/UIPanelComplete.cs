/*
 * Shows the mission complete banner, then a tap prompt, and moves to the next level on the first
 * tap after the completion sequence finishes. GameMgr events drive the panel: start hides both
 * objects, complete shows the banner, and finished shows the prompt and arms m_pending, which
 * Update polls.
 */
using UnityEngine;

using Dalronor.Game;

namespace Dalronor.UI
{
    public class UIPanelComplete : MonoBehaviour
    {
        public GameObject Complete;
        public GameObject TapToNext;

        bool m_pending;

        void Awake()
        {
            Complete.gameObject.SetActive(false);
            TapToNext.gameObject.SetActive(false);
            // The subscriptions made here are removed in OnDestroy, so the singleton holds no
            // handlers to a destroyed panel.
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionStartHandler += OnMissionStart;
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler += OnMissionComplete;
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionCompleteFinishedHandler += OnMissionCompleteFinished;
        }

        void OnDestroy()
        {
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionStartHandler -= OnMissionStart;
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler -= OnMissionComplete;
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionCompleteFinishedHandler -= OnMissionCompleteFinished;
        }

        void OnMissionStart()
        {
            Complete.gameObject.SetActive(false);
            TapToNext.gameObject.SetActive(false);
        }

        void OnMissionComplete(Vector3Int lastCell)
        {
            Complete.gameObject.SetActive(true);
        }

        void OnMissionCompleteFinished()
        {
            TapToNext.gameObject.SetActive(true);
            m_pending = true;
        }

        void Update()
        {
            if(m_pending)
            {
                if(Input.touchCount > 0 || Input.GetMouseButtonUp(0))
                {
                    // The flag is cleared before NextLevel so that a touch held across frames
                    // changes the level only once. Any active touch counts, but the mouse counts
                    // only on button release.
                    m_pending = false;
                    RendalioRes.RSUnitySingleton<GameMgr>.Instance.NextLevel();
                }
            }
        }

    }
}
