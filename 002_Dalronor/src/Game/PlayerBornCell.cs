/*
 * Ties the start cell to GameMgr. On Start it turns its world position into a grid cell, places a
 * floor instance under itself, and subscribes to mission completion so that floor exits with the
 * rest.
 */
using UnityEngine;

using RendalioRes;

namespace Dalronor.Game
{
    /// <summary>
    /// Marks the start cell. It registers the player with GameMgr only in READY and spawns its
    /// own floor.
    /// </summary>
    public class PlayerBornCell : MonoBehaviour
    {
        public ScoreFloor Floor;


        void Start()
        {
            var grid = RSUnitySingleton<GameMgr>.Instance.GetMap();
            Vector3Int cell = grid.WorldToCell(transform.position);
            if (RSUnitySingleton<GameMgr>.Instance.State == GameMgr.MissionState.READY)
            {
                RSUnitySingleton<GameMgr>.Instance.RegisterPlayer(cell);
            }

            // Floor starts as the prefab reference and is replaced by the spawned instance, so
            // later calls such as Exit act on the child copy.
            Floor = GameObject.Instantiate(Floor);
            Floor.transform.SetParent(this.transform);
            Floor.transform.localPosition = Vector3.zero;

            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler += OnMissionComplete;
        }

        void OnDestroy()
        {
            RSUnitySingleton<GameMgr>.Instance.MissionCompleteHandler -= OnMissionComplete;
        }

        void OnMissionComplete(Vector3Int lastCell)
        {
            Floor.Exit();
        }
    }
}
