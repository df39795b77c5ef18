/*
 * Animates a floor tile, with one flip when it is collected and a second flip at exit.
 */
using UnityEngine;

using RendalioRes;

namespace Dalronor.Game
{
    public class ScoreFloor : SpriteUnit
    {
        float m_flipRateFromPos = 0.1f;

        public void Collect()
        {
            AnimPlay("flip_1");
        }

        public void Exit()
        {
            var grid = RSUnitySingleton<GameMgr>.Instance.GetMap();
            var cell = grid.WorldToCell(transform.position);
            // The offset grows by 0.1 per unit of distance from LastScore, e.g. a cell 3 away
            // gives 0.3.
            float offsetTime = m_flipRateFromPos * Vector3Int.Distance(cell, RSUnitySingleton<GameMgr>.Instance.LastScore);
            AnimPlay("flip_2", offsetTime);
        }
    }
}
