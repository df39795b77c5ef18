/*
 * Runs one level of the tile game as a scene-wide singleton. It picks a map name from
 * LevelStoreData by level index and instantiates that tilemap under a Grid. It tracks score cells
 * in three collections keyed by cell position. RegisterPlayer spawns the player and calls
 * MissionStart, which turns every ScoreCell marker in the scene into a registered score and moves
 * State from READY to PLAYING. Collect marks cells in the map's GridInformation and fires
 * completion once the collected count reaches the registered count; Update then waits
 * m_completeDelay seconds before COMPLETE_FINISHED. Level progress persists in PlayerPrefs under
 * key_level and key_real_level, and other managers react through the public delegate fields.
 */
using Dalronor.Tiles;
using RendalioRes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.IO;

namespace Dalronor.Game
{
    /// <summary>
    /// 遊戲管理器.
    /// </summary>
    public class GameMgr : RSUnitySingleton<GameMgr>
    {
        //                          //
        //          Define          //
        //                          //
        public enum MissionState
        {
            /// <summary>
            /// State goes from READY to PLAYING in _OnMissionStart, to COMPLETE when the last score
            /// is collected, and to COMPLETE_FINISHED once Update sees m_completeDelay elapse;
            /// Reset returns it to READY.
            /// </summary>
            READY,
            PLAYING,
            COMPLETE,
            COMPLETE_FINISHED
        }

        public enum CollectStatus
        {
            /// <summary>
            /// Stored as an int in GridInformation under KEY_COLLECT_STATUS. COLLECTED marks a
            /// taken score cell, END marks the player's born cell at completion, and ResetMap
            /// writes NORMAL back.
            /// </summary>
            NORMAL,
            COLLECTED,
            END
        }

        public delegate void MissionStartDelegate();

        /// <summary>
        /// Receives the cell of the score whose collection completed the level.
        /// </summary>
        public delegate void MissionCompleteDelegate(Vector3Int lastCell);

        public delegate void MissionFinishedDelegate();

        public delegate void MissionResetDelegate();

        public delegate void TrySkipLevelDelegate();

        public delegate void GmModeChangeDelegate(bool enable);

        //                          //
        //          Fields          //
        //                          //

        private Dictionary<Vector3Int, ScoreObject> m_scoreObjs
            = new Dictionary<Vector3Int, ScoreObject>();

        /// <summary>
        /// Every registered score cell; its Count is the completion target that Collect compares
        /// against.
        /// </summary>
        private HashSet<Vector3Int> m_scoreSet
            = new HashSet<Vector3Int>();

        /// <summary>
        /// Cells already taken; Collect only adds a cell that is in m_scoreSet and not yet in here.
        /// </summary>
        private HashSet<Vector3Int> m_scoreCollected
            = new HashSet<Vector3Int>();

        /// <summary>
        /// GridInformation on the current map object, taken in SetMap; all per-cell status writes
        /// go here.
        /// </summary>
        private GridInformation m_info;
        private Player m_player;
        /// <summary>
        /// Cell where the player was spawned; it receives END on completion and NORMAL again in
        /// ResetMap.
        /// </summary>
        private Vector3Int m_playerBornPos;

        /// <summary>
        /// Current map instance; SetMap destroys the previous one's GameObject before replacing it.
        /// </summary>
        private Tilemap m_scoreMap;

        /// <summary>
        /// Lowest map index reused once the level number runs past the map list. LoadLevel lowers
        /// it to the last index when the list is shorter: with 30 maps it becomes 29, and
        /// Random.Range(29, 30) always yields 29.
        /// </summary>
        private int m_minLoopLevel = 50;

        /// <summary>
        /// Seconds Update waits after completion before switching to COMPLETE_FINISHED.
        /// </summary>
        private float m_completeDelay = 2f;

        private float m_completeSfxDelay = 3f;

        //                          //
        //          Methods         //
        //                          //

        public Player Player { get { return m_player; } }

        /// <summary>
        /// Cell of the final collected score, set in _OnMissionComplete.
        /// </summary>
        public Vector3Int LastScore { get; private set; }

        /// <summary>
        /// The setter notifies GmModeChangeHandler on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool GmMode
        {
            get { return m_gmMode; }
            set
            {
                m_gmMode = value;
                GmModeChangeHandler?.Invoke(value);
            }
        }

        /// <summary>
        /// Multicast delegate fields that other managers chain onto with +=; each is invoked
        /// null-safely.
        /// </summary>
        public MissionStartDelegate MissionStartHandler;
        public MissionCompleteDelegate MissionCompleteHandler;
        public MissionFinishedDelegate MissionCompleteFinishedHandler;
        public MissionResetDelegate MissionResetHandler;
        public TrySkipLevelDelegate TrySkipLevelHandler;

        private bool m_gmMode;
        public GmModeChangeDelegate GmModeChangeHandler;

        /// <summary>
        /// Logical level index, which may exceed the number of maps; it is saved to key_level by
        /// LoadLevel.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Map index actually used once Level runs past the map list. It reads -1 when never
        /// stored, and LoadLevel treats -1 as a request to pick a random map.
        /// </summary>
        public int RealLevel
        {
            get { return PlayerPrefs.GetInt("key_real_level", -1); }
            set { PlayerPrefs.SetInt("key_real_level", value); }
        }

        public LevelStoreData LevelData { get; private set; }

        public MissionState State { get; private set; }

        /// <summary>
        /// 設置關卡資料.
        /// </summary>
        public void SetupLevelData(LevelStoreData data)
        {
            LevelData = data;
            // Restores the saved level index, 0 on first run; no map is loaded here, so LoadLevel
            // or ReloadLevel has to follow.
            Level = PlayerPrefs.GetInt("key_level", 0);
            if (data.Maps.Length == 0)
            {
                Debug.LogWarningFormat("[App] InitMap() - no maps");
                return;
            }
        }

        /// <summary>
        /// 遊戲暫停.
        /// </summary>
        public void Pause()
        {
            // Stops input reactions and mutes SFX. Resume restores both, with SFX following the
            // saved setting rather than the state before the pause.
            InputController.Instance.EnableReact = false;
            SoundMgr.Instance.SetSfxEnable(false);
        }

        /// <summary>
        /// 遊戲繼續.
        /// </summary>
        public void Resume()
        {
            InputController.Instance.EnableReact = true;
            SoundMgr.Instance.SetSfxEnable(SettingMgr.Instance.SFX);
        }

        /// <summary>
        /// 清除遊戲資料
        /// </summary>
        public void ClearData()
        {
            // Resets only the persisted and in-memory level index; RealLevel keeps its stored
            // value.
            PlayerPrefs.SetInt("key_level", 0);
            this.Level = 0;
        }

        /// <summary>
        /// 關卡跳躍.
        /// </summary>
        public void SkipLevel()
        {
            NextLevel();
        }

        /// <summary>
        /// 重新載入關卡.
        /// </summary>
        public void ReloadLevel()
        {
            // Passes the stored RealLevel so that a looped level reloads the same map instead of
            // rolling a new one.
            LoadLevel(Level, RealLevel);
        }

        /// <summary>
        /// 切換至下個關卡.
        /// </summary>
        public void NextLevel()
        {
            // Passes no realLevel, so past the end of the map list a fresh random map is chosen.
            LoadLevel(Level + 1);
        }

        /// <summary>
        /// 載入遊戲關卡.
        /// </summary>
        /// <param name="level"></param>
        public void LoadLevel(int level, int realLevel = -1)
        {
            string mapId;
            // Indices past the list reuse maps. A given realLevel is used as is; otherwise a
            // random index runs from m_minLoopLevel up to the last map. Example: with 60 maps and
            // level 65, the index falls in 50..59.
            if (level >= LevelData.Maps.Length)
            {
                if (realLevel < 0)
                {
                    if(m_minLoopLevel >= LevelData.Maps.Length)
                    {
                        m_minLoopLevel = LevelData.Maps.Length - 1;
                    }
                    realLevel = UnityEngine.Random.Range(m_minLoopLevel, LevelData.Maps.Length);
                }

                Debug.Log("LoadLevel: RealLevel" + realLevel);
                mapId = LevelData.Maps[realLevel];
                // Stored so that ReloadLevel can repeat this exact map.
                RealLevel = realLevel;
            }
            else
            {
                mapId = LevelData.Maps[level];
            }

            Debug.Log("LoadLevel: " + level);
            // Level is saved only after the new map is in place.
            SetMap(LoadMap(mapId));
            Level = level;
            PlayerPrefs.SetInt("key_level", Level);
        }

        /// <summary>
        /// 設置目前遊戲地圖.
        /// </summary>
        /// <param name="map"></param>
        public void SetMap(Tilemap map)
        {
            Debug.LogFormat("SetMap() - {0}", map.name);

            // Destroying the old map's GameObject also removes the player and score objects, which
            // RegisterPlayer and RegisterScore parent to it.
            if (m_scoreMap != null)
            {
                Debug.LogFormat("SetMap() - Destroy lastmap={0}", m_scoreMap.name);
                GameObject.Destroy(m_scoreMap.gameObject);
                m_scoreMap = null;
            }
            // Runs before the new map is assigned, so MissionResetHandler fires while no map is
            // set.
            Reset();

            m_scoreMap = map;
            // Per-cell properties are written to this map's own GridInformation, taken through
            // CheckOrAddComponent.
            m_info = m_scoreMap.gameObject.CheckOrAddComponent<GridInformation>();
        }

        /// <summary>
        /// 取得分數集合表.
        /// </summary>
        public HashSet<Vector3Int> GetScoreSet()
        {
            // Returns the live set rather than a copy, so changes by callers alter the completion
            // count.
            return m_scoreSet;
        }

        /// <summary>
        /// 重置遊戲資料.
        /// </summary>
        private void Reset()
        {
            // Clears tracking without destroying score or player objects; MissionResetHandler runs
            // after the state is already READY and empty.
            State = MissionState.READY;
            m_scoreSet.Clear();
            m_scoreCollected.Clear();
            m_scoreObjs.Clear();
            m_player = null;
            MissionResetHandler?.Invoke();
        }

        /// <summary>
        /// 載入遊戲地圖.
        /// </summary>
        /// <param name="mapId">地圖路徑.</param>
        /// <returns></returns>
        private Tilemap LoadMap(string mapId)
        {
            // Loads from Resources at Maps/<mapId> and returns null when no such tilemap exists.
            Tilemap tileMapPrefab = Resources.Load<Tilemap>(Path.Combine("Maps/", mapId));
            if (tileMapPrefab == null)
            {
                return null;
            }
            Tilemap tilemap = Instantiate(tileMapPrefab);
            // Reuses any Grid in the scene; otherwise it creates one with 0.5 by 0.5 cells.
            Grid grid = FindObjectOfType<Grid>();
            if (grid == null)
            {
                grid = (new GameObject("Grid")).AddComponent<Grid>();
                grid.cellSize = new Vector3(0.5f, 0.5f);
            }
            tilemap.gameObject.SetActive(true);
            // Parented under the grid so the tilemap uses that grid's cell layout.
            tilemap.transform.SetParent(grid.transform);
            return tilemap;
        }

        /// <summary>
        /// 取得當前遊戲地圖.
        /// </summary>
        public Tilemap GetMap()
        {
            if (m_scoreMap == null)
            {
                // Lazily adopts any Tilemap found in the scene when no map has been set yet.
                Tilemap map = FindObjectOfType<Tilemap>();
                SetMap(map);
            }

            return m_scoreMap;
        }

        /// <summary>
        /// 依據網格位置取得地圖位置.
        /// </summary>
        /// <param name="cell">格子.</param>
        /// <returns>格子座標.</returns>
        public Vector3 GetCellPos(Vector3Int cell)
        {
            // Returns the cell's world corner plus half the tile anchor. With the default anchor
            // (0.5, 0.5), a 0.5 cell size and the grid at the origin, cell (2,3) gives (1,1.5)
            // plus (0.25,0.25), which is the cell centre.
            return m_scoreMap.CellToWorld(cell) + m_scoreMap.tileAnchor / 2f;
        }

        /// <summary>
        /// 更換地圖.
        /// </summary>
        /// <param name="map"></param>
        public void ResetMap(Tilemap map)
        {
            // Only collected cells that still hold a ScoreFloorTile get NORMAL back, and then the
            // born cell gets it too.
            foreach (var cell in m_scoreCollected)
            {
                if (m_scoreMap.GetTile<ScoreFloorTile>(cell) != null)
                {
                    m_info.SetPositionProperty(cell, TilemapGlobalParameter.KEY_COLLECT_STATUS, (int)CollectStatus.NORMAL);
                }
            }
            m_info.SetPositionProperty(m_playerBornPos, TilemapGlobalParameter.KEY_COLLECT_STATUS, (int)CollectStatus.NORMAL);
            Reset();
            m_scoreMap = map;
            // Redraws every tile after the status properties changed.
            m_scoreMap.RefreshAllTiles();
        }

        /// <summary>
        /// 關卡開始.
        /// </summary>
        public void MissionStart()
        {
            // Each ScoreCell marker is converted to its cell, registered and then destroyed; two
            // markers in the same cell register once.
            var objs = FindObjectsOfType<ScoreCell>();
            for (int i = 0; i < objs.Length; i++)
            {
                Vector3Int cell = m_scoreMap.WorldToCell(objs[i].transform.position);
                RegisterScore(cell);
                objs[i].Destroy();
            }
            _OnMissionStart();
        }

        /// <summary>
        /// 判斷網格位置是否為分數的位置.
        /// </summary>
        public bool IsScorePos(Vector3Int pos)
        {
            return m_scoreSet.Contains(pos);
        }

        /// <summary>
        /// 載入玩家.
        /// </summary>
        /// <returns></returns>
        private Player LoadPlayer()
        {
            // Loads the Player/player_01 prefab from Resources on each call.
            return Instantiate(Resources.Load<Player>("Player/player_01"));
        }

        /// <summary>
        /// 載入分數.
        /// </summary>
        /// <returns></returns>
        private ScoreObject LoadScoreObject()
        {
            return Instantiate(Resources.Load<ScoreObject>("Score/score_01"));
        }

        /// <summary>
        /// 依據生成點資料建立角色.
        /// </summary>
        /// <param name="bornPos"></param>
        public void RegisterPlayer(Vector3Int bornPos)
        {
            // Ignored while a player exists. Only Reset clears m_player, so MissionStart runs once
            // per map.
            if (m_player != null)
            {
                return;
            }
            m_player = LoadPlayer();
            m_playerBornPos = bornPos;
            // Parented to the map so that it is destroyed together with it.
            m_player.transform.SetParent(m_scoreMap.transform);
            m_player.transform.position = GetCellPos(bornPos);
            m_player.gameObject.SetActive(true);
            MissionStart();
        }

        /// <summary>
        /// 依據網格位置建立分數.
        /// </summary>
        public void RegisterScore(Vector3Int pos)
        {
            // Duplicate positions are ignored, so each cell spawns at most one score object.
            if (m_scoreSet.Contains(pos))
            {
                return;
            }
            m_scoreSet.Add(pos);

            var obj = LoadScoreObject();
            obj.transform.SetParent(m_scoreMap.transform);
            obj.transform.position = GetCellPos(pos);
            obj.gameObject.SetActive(true);
            obj.Init();
            m_scoreObjs[pos] = obj;
        }

        /// <summary>
        /// 依據網格位置移除分數.
        /// </summary>
        /// <param name="pos"></param>
        public void UnregisterScoreCoin(Vector3Int pos)
        {
            // Removes the cell from the target set and the object lookup only; the object is not
            // destroyed and m_scoreCollected is untouched.
            m_scoreSet.Remove(pos);
            m_scoreObjs.Remove(pos);
        }

        /// <summary>
        /// 角色收集分數.
        /// </summary>
        /// <param name="pos">網格位置.</param>
        public void Collect(Vector3Int pos)
        {
            // Repeat hits and unregistered cells are ignored, so each score counts once.
            if (m_scoreCollected.Contains(pos) || !m_scoreSet.Contains(pos)) { return; }
            m_scoreCollected.Add(pos);
            m_info.SetPositionProperty(pos, TilemapGlobalParameter.KEY_COLLECT_STATUS, (int)CollectStatus.COLLECTED);
            ScoreObject obj;
            if (m_scoreObjs.TryGetValue(pos, out obj))
            {
                obj.Collect();
            }
            SoundMgr.Instance.PlaySFX(SoundMgr.SoundType.Collect);

            // Example: with 5 registered scores, the fifth distinct Collect fires completion with
            // that cell.
            if (m_scoreCollected.Count >= m_scoreSet.Count)
            {
                _OnMissionComplete(pos);
            }
        }

        /// <summary>
        /// 判斷是否收集.
        /// </summary>
        public bool IsCollected(Vector3Int pos)
        {
            return m_scoreCollected.Contains(pos);
        }

        /// <summary>
        /// 當關卡開始時觸發.
        /// </summary>
        private void _OnMissionStart()
        {
            State = MissionState.PLAYING;
            MissionStartHandler?.Invoke();
        }

        /// <summary>
        /// 當關卡結束時觸發.
        /// </summary>
        /// <param name="pos">最後分數位置.</param>
        private void _OnMissionComplete(Vector3Int pos)
        {
            LastScore = pos;
            // The final cell is also recorded on the grid under KEY_LASTSCORE_POS.
            m_info.SetPositionProperty(pos, TilemapGlobalParameter.KEY_LASTSCORE_POS, pos);
            // Update measures m_completeDelay from this time.
            m_completeStartTime = Time.time;
            State = MissionState.COMPLETE;

            // Every score object gets Exit, collected or not.
            foreach (var item in m_scoreObjs)
            {
                item.Value.Exit();
            }
            m_info.SetPositionProperty(m_playerBornPos, TilemapGlobalParameter.KEY_COLLECT_STATUS, (int)CollectStatus.END);
            MissionCompleteHandler?.Invoke(pos);

            if(SettingMgr.Instance.Vibrate)
            {
                Handheld.Vibrate();
            }
            CompleteEffect.Play();
        }

        private float m_completeStartTime;
        private float m_completeSfxPlayTime;

        /// <summary>
        /// 更新.
        /// </summary>
        private void Update()
        {
            // Polled each frame, and it fires once because State leaves COMPLETE. Example:
            // completion at time 10.0 with a delay of 2 finishes on the first frame at or after
            // 12.0.
            if (State == MissionState.COMPLETE && Time.time - m_completeStartTime >= m_completeDelay)
            {
                State = MissionState.COMPLETE_FINISHED;
                MissionCompleteFinishedHandler?.Invoke();
            }
        }
    }
}
