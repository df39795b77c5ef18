/*
 * Builds a LevelStoreData listing the names of all Tilemap assets under Resources/Maps, in the
 * order Resources.LoadAll returns them.
 */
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
            List<string> mapNames = new List<string>();
            for (int i = 0; i < list.Length; i++)
            {
                mapNames.Add(list[i].name);
            }

            // Created in memory and returned; nothing is written to disk here.
            LevelStoreData asset = ScriptableObject.CreateInstance<LevelStoreData>();
            asset.Maps = mapNames.ToArray();
            return asset;
        }
    }
}
