/*
 * Drives the player piece on the grid. A direction input sets the facing and walks cells in that
 * direction while they are score cells or the start cell. A coroutine then slides the transform to
 * the last of those cells and collects every cell it passes. A small state machine (IDLE, SLIDING,
 * STOPING, COMPLETE) gates input and chooses animations, hit effects and trail effects. GameMgr's
 * mission events enable movement, freeze it at completion, or destroy the player on reset, and
 * one-shot inputs feed a direction sequence that turns GmMode on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RendalioRes;
using Dalronor.Sound;

namespace Dalronor.Game
{
    public class Player : MonoBehaviour
    {
        // Runtime
        public enum ActState
        {
            IDLE,       // standby
            SLIDING,    // sliding
            STOPING,    // stoping
            COMPLETE,   // arrive at dest
        }

        // Monobehaviours
        public Animator Anim;
        public SpriteRenderer Actor;

        // Animations
        private const string ANIM_IDLE_RIGHT = "player_idle_right";
        private const string ANIM_IDLE_UP = "player_idle_up";
        private const string ANIM_IDLE_DOWN = "player_idle_down";
        private const string ANIM_MOVE_RIGHT = "player_move_right";
        private const string ANIM_MOVE_UP = "player_move_up";
        private const string ANIM_MOVE_DOWN = "player_move_down";
        private const string ANIM_STOP = "player_stop";
        private const string ANIM_MISSION_COMPLETE = "player_mission_complete";

        // Particle effects
        private const string EFF_HIT_DIRTY_HORIZON = "Effect/player_hit_dirty_h";
        private const string EFF_HIT_DIRTY_VERTICAL = "Effect/player_hit_dirty_v";
        private const string EFF_TRAILING_HORIZON = "Effect/player_trailing_01_h";
        private const string EFF_TRAILING_VERTICAL = "Effect/player_trailing_01_v";

        // Animation clips
        private string m_animIdle = ANIM_IDLE_RIGHT;
        private string m_animMove = ANIM_MOVE_RIGHT;
        private string m_animStop = ANIM_STOP;
        private string m_animMissionComplete = ANIM_MISSION_COMPLETE;
        
        // Particle effects
        private string m_hitDirtyEffPath = EFF_HIT_DIRTY_HORIZON;
        private string m_trailingEffPath = EFF_TRAILING_HORIZON;

        // FSM
        private ActState m_actState;

        // Movement
        public ActState State { get { return m_actState; } }
        /// <summary>
        /// Cells of the current slide, starting with the cell the slide began in; _slide indexes
        /// into it by progress to decide which cells to collect.
        /// </summary>
        private List<Vector3Int> m_cellPaths = new List<Vector3Int>();
        /// <summary>
        /// World units per second; slide time is distance divided by this.
        /// </summary>
        private float m_moveSpeed = 15f;
        private Vector3 m_moveSrcPos;
        private Vector3 m_moveDstPos;
        /// <summary>
        /// Seconds spent in STOPING before returning to IDLE.
        /// </summary>
        private float m_stopTime = 0.2f;

        // Player born cell
        private Vector3Int m_bornPos;

        // Movement control
        private InputController.Direction m_curFace = InputController.Direction.RIGHT;
        /// <summary>
        /// A second input gate beside m_movable, set from outside through SetReactable; OnDirMove
        /// needs both to be true.
        /// </summary>
        private bool m_react = true;
        public void SetReactable(bool enable) { m_react = enable; }

        // Effects
        SpriteEffect m_trailingEff;
        /// <summary>
        /// Counts the cells entered so far in the current slide; SlideTo resets it, and it holds
        /// the trail back until the second cell.
        /// </summary>
        private int m_moveInOneTimeCount = 0;

        // GM Mode
        InputController.Direction[] m_gmCheatCode = new InputController.Direction[]{
            InputController.Direction.UP, InputController.Direction.UP, InputController.Direction.DOWN, InputController.Direction.DOWN,
            InputController.Direction.LEFT, InputController.Direction.RIGHT, InputController.Direction.LEFT, InputController.Direction.RIGHT
        };
        /// <summary>
        /// How many directions of m_gmCheatCode have matched in a row.
        /// </summary>
        int m_gmCheatCodeIdx = 0;

        /// <summary>
        /// False until MissionStartHandler fires and false again after completion, so input before
        /// the mission starts is ignored.
        /// </summary>
        private bool m_movable = false;
        /// <summary>
        /// Time of the last repeated completion sound. Because it starts at 0, the first repeat
        /// plays on the first Update in COMPLETE once the game has run over 2 seconds.
        /// </summary>
        private float m_completePlayTime = 0f;
        private float m_completeSfxInterval = 2f;



        void Awake()
        {
            // OnDestroy removes each of these subscriptions, so a destroyed player stops receiving
            // input and mission events.
            RSUnitySingleton<InputController>.Instance.OnDirMove.AddListener(OnDirMove);
            RSUnitySingleton<InputController>.Instance.OnDirMoveOnce.AddListener(OnDirMoveOnce);
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler += OnMissionStart;
            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler += OnMissionComplete;
            RSUnitySingleton<GameMgr>.Instance.MissionResetHandler += OnMissionReset;
        }

        void Start()
        {
            // Read in Start from the placed world position, so GetDestination keeps the start cell
            // passable even though it is not a score cell.
            m_bornPos = GetCellPos();
        }

        void OnDestroy()
        {
            RSUnitySingleton<InputController>.Instance.OnDirMove.RemoveListener(OnDirMove);
            RSUnitySingleton<InputController>.Instance.OnDirMoveOnce.RemoveListener(OnDirMoveOnce);
            RSUnitySingleton<GameMgr>.Instance.MissionStartHandler -= OnMissionStart;
            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler -= OnMissionComplete;
            RSUnitySingleton<GameMgr>.Instance.MissionResetHandler -= OnMissionReset;
        }

        void OnMissionStart()
        {
            m_movable = true;
        }

        void OnMissionComplete(Vector3Int lastCell)
        {
            m_movable = false;
            // Snaps to the given cell before switching to COMPLETE; a slide coroutine still
            // running sees the state change and exits without the stop step.
            SetPos(lastCell);
            StateChange(ActState.COMPLETE);
            RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.CompleteSFX);
        }
        
        void OnMissionReset()
        {
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Checks only that the player is IDLE, so unlike OnDirMove it moves even when m_movable or
        /// m_react is false.
        /// </summary>
        public void MoveInternal(InputController.Direction dir)
        {
            if (m_actState != ActState.IDLE)
                return;

            // Face to
            FaceTo(dir);

            // Calculate destination
            List<Vector3Int> paths;
            var dest = GetDestination(dir, out paths);
            // A path of one entry holds only the current cell, meaning the next cell is blocked;
            // the facing has still changed, but nothing moves.
            if (paths.Count > 1)
            {
                // Begin sliding
                SlideTo(dest, paths);
            }
        }

        void OnDirMove(InputController.Direction dir)
        {
            if (!m_movable || m_actState != ActState.IDLE || !m_react) return;

            // Face to
            FaceTo(dir);

            // Calculate destination
            List<Vector3Int> paths;
            var dest = GetDestination(dir, out paths);
            if (paths.Count > 1)
            {
                // Begin sliding
                SlideTo(dest, paths);
            }
        }

        void OnDirMoveOnce(InputController.Direction dir)
        {
            GmCheatCodeUpdate(dir);
        }

        public void SetPos(Vector3Int pos)
        {
            transform.position = RSUnitySingleton<GameMgr>.Instance.GetCellPos(pos);
        }

        public void FaceTo(InputController.Direction dir)
        {
            m_curFace = dir;
            switch(dir)
            {
                case InputController.Direction.RIGHT:
                    transform.localScale = new Vector3(+1, 1, 1);
                    m_animIdle = ANIM_IDLE_RIGHT;
                    m_animMove = ANIM_MOVE_RIGHT;
                    m_hitDirtyEffPath = EFF_HIT_DIRTY_HORIZON;
                    m_trailingEffPath = EFF_TRAILING_HORIZON;
                    break;

                case InputController.Direction.LEFT:
                    // LEFT reuses the right-facing clips and effects, mirrored by a negative x
                    // scale; UP and DOWN leave the scale as the last horizontal move set it.
                    transform.localScale = new Vector3(-1, 1, 1);
                    m_animIdle = ANIM_IDLE_RIGHT;
                    m_animMove = ANIM_MOVE_RIGHT;
                    m_hitDirtyEffPath = EFF_HIT_DIRTY_HORIZON;
                    m_trailingEffPath = EFF_TRAILING_HORIZON;
                    break;

                case InputController.Direction.UP:
                    m_animIdle = ANIM_IDLE_UP;
                    m_animMove = ANIM_MOVE_UP;
                    m_hitDirtyEffPath = EFF_HIT_DIRTY_VERTICAL;
                    m_trailingEffPath = EFF_TRAILING_VERTICAL;
                    break;

                case InputController.Direction.DOWN:
                    m_animIdle = ANIM_IDLE_DOWN;
                    m_animMove = ANIM_MOVE_DOWN;
                    m_hitDirtyEffPath = EFF_HIT_DIRTY_VERTICAL;
                    m_trailingEffPath = EFF_TRAILING_VERTICAL;
                    break;
            }
        }

        void StateChange(ActState newState)
        {
            // Ignoring a repeat of the current state keeps its animation from restarting and its
            // effects from spawning twice.
            if (m_actState == newState)
                return;

            m_actState = newState;
            switch(m_actState)
            {
                case ActState.IDLE:
                    Anim.Play(m_animIdle);
                    break;

                case ActState.SLIDING:
                    Anim.Play(m_animMove);
                    break;

                case ActState.STOPING:
                    Anim.Play(m_animIdle);

                    // Spawn effect
                    var objScale = Vector3.one;
                    // The hit effect takes the player's position and is flipped or sorted by
                    // facing: DOWN flips y and draws behind, UP draws in front, and LEFT flips x.
                    var eff = SpriteEffect.Create(m_hitDirtyEffPath);
                    switch(m_curFace)
                    {
                        case InputController.Direction.UP:
                            eff.Actor.sortingOrder = this.Actor.sortingOrder + 1;
                            break;

                        case InputController.Direction.DOWN:
                            objScale.y = -1;
                            eff.Actor.sortingOrder = this.Actor.sortingOrder - 1;
                            break;

                        case InputController.Direction.LEFT:
                            objScale.x = -1;
                            break;
                    }
                    eff.transform.position = this.transform.position;
                    eff.transform.localScale = objScale;

                    // The trail is removed once the slide stops, so the next slide can create a
                    // fresh one.
                    TrailEffClear();
                    break;

                case ActState.COMPLETE:
                    Anim.Play(m_animMissionComplete);
                    TrailEffClear();
                    break;
            }
        }

        private bool IsBornPos(Vector3Int pos)
        {
            return (pos == m_bornPos);
        }

        private Vector3Int GetCellPos()
        {
            var grid = RSUnitySingleton<GameMgr>.Instance.GetMap();
            return grid.WorldToCell(transform.position);
        }

        private Vector3Int GetDestination(InputController.Direction dir, out List<Vector3Int> paths)
        {
            // paths always begins with the current cell, so Count is the number of cells walked
            // plus one.
            paths = new List<Vector3Int>();

            // tile size
            var grid = RSUnitySingleton<GameMgr>.Instance.GetMap();

            // calculate dst position
            var myCell = GetCellPos();
            var dest = myCell;
            while(true)
            {
                paths.Add(myCell);
                switch(dir)
                {
                    case InputController.Direction.RIGHT:
                        myCell.x += 1;
                        break;

                    case InputController.Direction.LEFT:
                        myCell.x -= 1;
                        break;

                    case InputController.Direction.UP:
                        myCell.y += 1;
                        break;

                    case InputController.Direction.DOWN:
                        myCell.y -= 1;
                        break;
                }

                // Walking stops at the first cell that is neither a score cell nor the start cell,
                // and that cell is not added. E.g. from (0,0) moving RIGHT with score cells only
                // at (1,0) and (2,0), paths is [(0,0),(1,0),(2,0)] and dest is (2,0).
                if (RSUnitySingleton<GameMgr>.Instance.IsScorePos(myCell) == false && IsBornPos(myCell) == false)
                {
                    break;
                }

                dest = myCell;
            }

            return dest;
        }

        public void SlideTo(Vector3Int dest, List<Vector3Int> paths)
        {
            // Ignored unless IDLE, so a second input cannot start a slide while one is running.
            if (m_actState != ActState.IDLE)
                return;

            m_moveInOneTimeCount = 0;

            m_cellPaths = paths;
            // The slide runs from the current world position to the destination cell's world
            // position as given by GameMgr.
            m_moveSrcPos = transform.position;
            m_moveDstPos = RSUnitySingleton<GameMgr>.Instance.GetCellPos(dest);
            StateChange(ActState.SLIDING);
            StartCoroutine(_slide());
        }

        IEnumerator _slide()
        {
            yield return null;
            RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.Move);

            // calculate
            float distance = (m_moveDstPos - m_moveSrcPos).magnitude;
            // E.g. a slide of 3 world units at speed 15 takes 0.2 seconds.
            float time = distance / m_moveSpeed;
            float startTime = Time.time;
            int lastIndex = 0;

            while (m_actState == ActState.SLIDING)
            {
                yield return null;
                var map = RSUnitySingleton<GameMgr>.Instance.GetMap();

                // Progress runs from 0 to 1, and Mathf.Lerp clamps it, so a frame that overshoots
                // lands exactly on the destination.
                float normalTime = (Time.time - startTime) / time;
                Vector3 nextPos = m_moveSrcPos;
                nextPos.x = Mathf.Lerp(m_moveSrcPos.x, m_moveDstPos.x, normalTime);
                nextPos.y = Mathf.Lerp(m_moveSrcPos.y, m_moveDstPos.y, normalTime);
                transform.position = nextPos;

                // collect path
                int index = (int)Mathf.Lerp(0, m_cellPaths.Count - 1, normalTime);
                // Progress maps onto path indexes, and every index from lastIndex+1 up to the new
                // one is collected once, so a long frame skips no cell. With 3 cells, progress 0.5
                // gives index 1 and 1.0 gives index 2; index 0, the starting cell, is never
                // collected here.
                if (index != lastIndex)
                {
                    for (int i = lastIndex + 1; i <= index; ++i)
                    {
                        OnMoveInCell(m_cellPaths[i]);
                    }
                }
                lastIndex = index;

                // Breaking only after the collection step ensures the final cell is collected in
                // the last frame.
                if (normalTime >= 1f)
                {
                    break;
                }
            }

            // If the state changes during the slide, such as to COMPLETE from OnMissionComplete,
            // the coroutine ends without STOPING or the return to IDLE.
            if (m_actState != ActState.SLIDING)
                yield break;

            StateChange(ActState.STOPING);

            // Input stays locked in STOPING for m_stopTime, after which IDLE accepts the next
            // move.
            yield return new WaitForSeconds(m_stopTime);

            StateChange(ActState.IDLE);
        }

        void OnMoveInCell(Vector3Int cell)
        {
            m_moveInOneTimeCount++;
            // The trail appears from the second cell entered, so a one-cell slide shows none; once
            // created, it is parented to the player so it follows the slide.
            if (m_trailingEff == null && m_moveInOneTimeCount >= 2)
            {
                m_trailingEff = SpriteEffect.Create(m_trailingEffPath);
                if(m_trailingEff == null)
                {
                    return;
                }
                    
                var effScale = Vector3.one;
                switch(m_curFace)
                {
                    case InputController.Direction.NONE:
                        m_trailingEff.Actor.sortingOrder = this.Actor.sortingOrder - 1;
                        break;

                    case InputController.Direction.UP:
                        m_trailingEff.Actor.sortingOrder = this.Actor.sortingOrder + 1;
                        break;

                    case InputController.Direction.DOWN:
                        m_trailingEff.Actor.sortingOrder = this.Actor.sortingOrder - 1;
                        effScale.y = -1;
                        break;

                    case InputController.Direction.LEFT:
                    case InputController.Direction.RIGHT:
                        m_trailingEff.Actor.sortingOrder = this.Actor.sortingOrder - 1;
                        break;
                }
                m_trailingEff.transform.SetParent(this.transform);
                m_trailingEff.transform.localPosition = Vector3.zero;
                m_trailingEff.transform.localScale = effScale;
            }
            RSUnitySingleton<GameMgr>.Instance.Collect(cell);
        }

        void GmCheatCodeUpdate(InputController.Direction dir)
        {
            if (RSUnitySingleton<GameMgr>.Instance.GmMode == true)
                return;

            if(m_gmCheatCodeIdx < m_gmCheatCode.Length)
            {
                // Each matching direction advances the index. A wrong one resets it to 0 without
                // counting itself as a new first step, so UP UP UP starts the sequence over.
                if(dir != m_gmCheatCode[m_gmCheatCodeIdx++])
                {
                    m_gmCheatCodeIdx = 0;
                }
            }

            // All eight directions matched in order turn GmMode on.
            if(m_gmCheatCodeIdx >= m_gmCheatCode.Length)
            {
                RSUnitySingleton<GameMgr>.Instance.GmMode = true;
                Debug.Log("Enter GM Mode");
            }
        }

        void TrailEffClear()
        {
            if(m_trailingEff != null)
            {
                // Clearing the reference lets OnMoveInCell create a new trail on the next slide.
                GameObject.Destroy(m_trailingEff.gameObject);
                m_trailingEff = null;
            }
        }

        void Update()
        {
            // While COMPLETE, a completion sound repeats whenever more than m_completeSfxInterval
            // (2 s) has passed since the last one.
            if(m_actState == ActState.COMPLETE)
            {
                var currTime = Time.time;
                if(currTime - m_completePlayTime > m_completeSfxInterval)
                {
                    m_completePlayTime = currTime;
                    RSUnitySingleton<SoundMgr>.Instance.PlaySFX(SoundMgr.SoundType.CompleteDog_01);
                }
            }
        }
    }
}
