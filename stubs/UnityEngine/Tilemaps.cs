// Stand-in for Unity's tilemaps (Grid, Tilemap, TileBase, TileData, ITilemap) and for Unity's
// 2d-extras RuleTile and GridInformation. A tilemap keeps its tiles by cell; at its first frame it
// asks each tile for its data, spawns the tile's game object as its child at CellToWorld(cell) and
// calls the tile's StartUp.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Grid : Behaviour
    {
        public Vector3 cellSize = new Vector3(1, 1, 0);
    }

    /// <summary>
    /// Picks its sprite from the first tiling rule whose neighbours all pass RuleMatch.
    /// </summary>
    public class RuleTile : Tilemaps.TileBase
    {
        [Serializable]
        public class TilingRule
        {
            public class Neighbor
            {
                public const int This = 1;
                public const int NotThis = 2;
            }

            public Sprite[] m_Sprites;
            public List<Vector3Int> m_NeighborPositions = new List<Vector3Int>();
            public List<int> m_Neighbors = new List<int>();
        }

        public Sprite m_DefaultSprite;
        public List<TilingRule> m_TilingRules = new List<TilingRule>();

        public override void GetTileData(Vector3Int position, Tilemaps.ITilemap tilemap, ref Tilemaps.TileData tileData)
        {
            tileData.sprite = m_DefaultSprite;
            foreach (var rule in m_TilingRules)
            {
                bool match = true;
                for (int i = 0; i < rule.m_Neighbors.Count && match; i++)
                {
                    match = RuleMatch(rule.m_Neighbors[i], tilemap.GetTile(position + rule.m_NeighborPositions[i]));
                }
                if (match)
                {
                    tileData.sprite = rule.m_Sprites[0];
                    return;
                }
            }
        }

        public virtual bool RuleMatch(int neighbor, Tilemaps.TileBase other)
        {
            switch (neighbor)
            {
                case TilingRule.Neighbor.This: return other == this;
                case TilingRule.Neighbor.NotThis: return other != this;
            }
            return true;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags
    {
        None = 0,
        LockColor = 1,
        LockTransform = 2
    }

    public struct TileData
    {
        public Sprite sprite;
        public GameObject gameObject;
        public Tile.ColliderType colliderType;
        public TileFlags flags;
        public Matrix4x4 transform;
    }

    public class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }

        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go) { return true; }
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None,
            Sprite,
            Grid
        }
    }

    /// <summary>
    /// The view of a tilemap that tiles are given.
    /// </summary>
    public class ITilemap
    {
        private readonly Tilemap m_tilemap;

        internal ITilemap(Tilemap tilemap) { m_tilemap = tilemap; }

        public T GetComponent<T>() { return m_tilemap.GetComponent<T>(); }

        public TileBase GetTile(Vector3Int position) { return m_tilemap.GetTile(position); }
    }

    public class Tilemap : Behaviour
    {
        [SerializeField]
        private Dictionary<Vector3Int, TileBase> m_tiles = new Dictionary<Vector3Int, TileBase>();
        private readonly Dictionary<Vector3Int, TileData> m_data = new Dictionary<Vector3Int, TileData>();
        private readonly ITilemap m_view;

        public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0);

        public Tilemap() { m_view = new ITilemap(this); }

        #region Cells
        private Vector3 CellSize
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var grid = t.GetComponent<Grid>();
                    if (grid != null) return grid.cellSize;
                }
                return new Vector3(1, 1, 0);
            }
        }

        public Vector3 CellToWorld(Vector3Int cell)
        {
            var size = CellSize;
            return transform.position + new Vector3(cell.x * size.x, cell.y * size.y, cell.z * size.z);
        }

        public Vector3Int WorldToCell(Vector3 world)
        {
            var size = CellSize;
            var local = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(local.x / size.x), Mathf.FloorToInt(local.y / size.y),
                size.z == 0 ? 0 : Mathf.FloorToInt(local.z / size.z));
        }

        public BoundsInt cellBounds
        {
            get
            {
                if (m_tiles.Count == 0) return new BoundsInt();
                int minX = m_tiles.Keys.Min(c => c.x), minY = m_tiles.Keys.Min(c => c.y);
                return new BoundsInt(new Vector3Int(minX, minY, 0),
                    new Vector3Int(m_tiles.Keys.Max(c => c.x) - minX + 1, m_tiles.Keys.Max(c => c.y) - minY + 1, 1));
            }
        }
        #endregion

        #region Tiles
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) m_tiles.Remove(position);
            else m_tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return m_tiles.TryGetValue(position, out var tile) ? tile : null;
        }

        public T GetTile<T>(Vector3Int position) where T : TileBase
        {
            return GetTile(position) as T;
        }

        /// <summary>
        /// The sprite that the tile gave at the last refresh.
        /// </summary>
        public Sprite GetSprite(Vector3Int position)
        {
            return m_data.TryGetValue(position, out var data) ? data.sprite : null;
        }

        /// <summary>
        /// Asks every tile for its data again.
        /// </summary>
        public void RefreshAllTiles()
        {
            m_data.Clear();
            foreach (var pair in m_tiles.ToArray())
            {
                var data = new TileData();
                pair.Value.GetTileData(pair.Key, m_view, ref data);
                m_data[pair.Key] = data;
            }
        }

        void Start()
        {
            RefreshAllTiles();
            foreach (var pair in m_tiles.ToArray())
            {
                GameObject go = null;
                var prefab = m_data[pair.Key].gameObject;
                if (prefab != null)
                {
                    go = Instantiate(prefab);
                    go.transform.SetParent(transform);
                    go.transform.position = CellToWorld(pair.Key);
                }
                pair.Value.StartUp(pair.Key, m_view, go);
            }
        }
        #endregion
    }

    /// <summary>
    /// Stores the position properties it is given.
    /// </summary>
    public class GridInformation : MonoBehaviour
    {
        private readonly Dictionary<KeyValuePair<Vector3Int, string>, object> m_properties = new Dictionary<KeyValuePair<Vector3Int, string>, object>();

        public bool SetPositionProperty<T>(Vector3Int position, string name, T positionProperty)
        {
            m_properties[new KeyValuePair<Vector3Int, string>(position, name)] = positionProperty;
            return true;
        }
    }
}
