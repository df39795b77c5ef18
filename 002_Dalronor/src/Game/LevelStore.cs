using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Dalronor.Game
{
    public class LevelStore : MonoBehaviour
    {

        [ContextMenu("Refresh")]
        public static LevelStoreData RefreshMapList(bool serialize = true)
        {
            var list = Resources.LoadAll<Tilemap>("Maps/");
            List<string> pathSet = new List<string>();
            for (int i = 0; i < list.Length; i++)
            {
                pathSet.Add(list[i].name);
            }

            LevelStoreData asset = ScriptableObject.CreateInstance<LevelStoreData>();
            asset.Maps = pathSet.ToArray();
            return asset;
        }
    }
}
