/*
 * Turns drags on the touch pad named GameTouchPad into four-way direction events. Start finds the
 * pad through ETCInput and subscribes to it. Each move reports the dominant axis through
 * OnDirMove, while OnDirMoveOnce fires only on the first nonzero move after each onMoveStart.
 * EnableReact gates both events, and GameMgr's Pause and Resume toggle it.
 */
using RendalioRes;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Dalronor.Game
{
    public class InputController : RSUnitySingleton<InputController>
    {
        /// <summary>
        /// Serializable so the events can be wired in the Unity inspector.
        /// </summary>
        [Serializable]
        public class DirMoveHandler : UnityEvent<Direction> { }
        [Serializable]
        public class DirMoveOnceHandler : UnityEvent<Direction> { }
        public enum Direction
        {
            NONE,
            UP,
            DOWN,
            LEFT,
            RIGHT
        }

        public DirMoveHandler OnDirMove = new DirMoveHandler();
        public DirMoveOnceHandler OnDirMoveOnce = new DirMoveOnceHandler();

        public bool EnableReact { get; set; }
        public ETCTouchPad m_touchPad;
        /// <summary>
        /// Cleared at each move start and set after the first OnDirMoveOnce of that drag.
        /// </summary>
        private bool m_onceMove;

        private void Start()
        {
            EnableReact = true;
            m_touchPad = ETCInput.GetControlTouchPad("GameTouchPad");
            m_touchPad.onMoveStart.AddListener(OnInputMoveStart);
            m_touchPad.onMove.AddListener(OnInputMove);
        }

        private void OnDestroy()
        {
            // Listeners are removed only if Start found a pad.
            if (m_touchPad != null)
            {
                m_touchPad.onMoveStart.RemoveListener(OnInputMoveStart);
                m_touchPad.onMove.RemoveListener(OnInputMove);
            }
        }

        private void OnInputMoveStart()
        {
            m_onceMove = false;
        }

        private void OnInputMove(Vector2 axis)
        {
            if (!EnableReact) { return; }

            // Blocked or zero input returns before the once flag, so it does not use up that
            // drag's single event.
            if (axis.Equals(Vector2.zero)) { return; }
            Direction dir = Direction.NONE;

            // The larger absolute component wins, and ties go vertical: (0.5,0.2) gives RIGHT and
            // (0.4,-0.4) gives DOWN.
            if (Math.Abs(axis.x) > Math.Abs(axis.y))
            {
                if (axis.x > 0)
                {
                    dir = Direction.RIGHT;
                }
                else
                {
                    dir = Direction.LEFT;
                }
            }
            else
            {
                if (axis.y > 0)
                {
                    dir = Direction.UP;
                }
                else
                {
                    dir = Direction.DOWN;
                }
            }
            OnDirMove.Invoke(dir);

            if (!m_onceMove)
            {
                OnDirMoveOnce.Invoke(dir);
                m_onceMove = true;
            }
        }
    }
}
