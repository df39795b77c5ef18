/*
 * A TileBase subclass that adds no fields and overrides no methods.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Dalronor.Tiles
{
    public class ScoreCollectedTile : TileBase
    {
        #region API
        #endregion
    }
}
