/*
 * Holds two string key constants, each equal to its own name.
 */
using UnityEngine;

namespace Dalronor.Tiles
{
    public class TilemapGlobalParameter
    {
        public const string KEY_LASTSCORE_POS = "KEY_LASTSCORE_POS";

        public const string KEY_COLLECT_STATUS = "KEY_COLLECT_STATUS";
    }
}
