/*
 * Runs a two-step tutorial at mission start. The player's own reactions are switched off, a
 * horizontal gesture animation plays, and only a RIGHT swipe followed by an UP swipe move the
 * player, through MoveInternal. After the second step the player reacts again and the panel
 * destroys itself, and its OnDestroy then drops the input and mission subscriptions.
 */
using UnityEngine;

using Dalronor.Game;
using RendalioRes;

namespace Dalronor.UI
{
    public class UIPanelGuide : MonoBehaviour
    {
        public Animation GuidGestures;

        string m_animGestureH = "gesture_h";
        string m_animGestureV = "gesture_v";
        Player m_player;
        int m_step;
        const int STEP_MAX = 2;

        void OnDestroy()
        {
            RSUnitySingleton<InputController>.Instance.OnDirMoveOnce.RemoveListener(OnDirMoveOnce);
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler -= OnMissionStart;
        }

        public void Awake()
        {
            RSUnitySingleton<InputController>.Instance.OnDirMoveOnce.AddListener(OnDirMoveOnce);
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler += OnMissionStart;
            m_player = RSUnitySingleton<GameMgr>.Instance.Player;
            GuidGestures.gameObject.SetActive(false);
        }

        void OnMissionStart()
        {
            m_player = RSUnitySingleton<GameMgr>.Instance.Player;
            m_player.SetReactable(false);
            ShowGesture();
        }

        public void ShowGesture()
        {
            GuidGestures.gameObject.SetActive(true);
            GuidGestures.Play(m_animGestureH);
        }

        private void OnGuideEnd()
        {
            m_player.SetReactable(true);
            Destroy(gameObject);
        }

        private void OnDirMoveOnce(InputController.Direction dir)
        {
            // Swipes in other directions leave m_step unchanged, so the guide waits for the
            // expected one. m_step only grows and reaches STEP_MAX, which is 2, after UP.
            if(m_step == 0 && dir == InputController.Direction.RIGHT)
            {
                GuidGestures.Play(m_animGestureV);
                m_player.MoveInternal(dir);
                m_step++;
            }
            else if(m_step == 1 && dir == InputController.Direction.UP)
            {
                m_player.MoveInternal(dir);
                m_step++;
            }

            if(m_step >= STEP_MAX)
            {
                OnGuideEnd();
            }
        }

        /// <summary>
        /// Unlike OnGuideEnd, this leaves the player's reactable state as it is.
        /// </summary>
        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
