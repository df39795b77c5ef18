/*
 * Defines a rule tile whose neighbour rules test only whether a cell is filled, not which tile
 * fills it.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Dalronor.Tiles
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Wall Tile", menuName = "Dalronor/Wall Tile")]
    public class WallTile : RuleTile
    {
        public override bool RuleMatch(int neighbor, TileBase tile)
        {
            switch (neighbor)
            {
                case RuleTile.TilingRule.Neighbor.This:
                    {
                        // Any tile at all counts as This, so walls also join with non-wall tiles;
                        // other neighbour codes always match.
                        return tile != null;
                    }
                case RuleTile.TilingRule.Neighbor.NotThis:
                    {
                        return tile == null;
                    }
            }

            return true;
        }
    }
}
