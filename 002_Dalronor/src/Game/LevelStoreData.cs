/*
 * Holds the ordered map names that GameMgr indexes by level.
 */
using UnityEngine;

namespace Dalronor.Game
{
    public class LevelStoreData : ScriptableObject
    {
        public string[] Maps;
    }
}
