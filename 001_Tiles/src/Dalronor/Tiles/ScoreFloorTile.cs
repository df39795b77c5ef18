/*
 * Defines a tile that paints NormalSprite and spawns ScoreObject in its cell, using a collider
 * type set on the asset rather than a fixed one. Its GetTileData and StartUp work the same way as
 * PlayerTile's: the data is set when the tilemap queries the cell, and the spawned object is
 * shifted by half the tile anchor when StartUp receives it.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Dalronor.Tiles
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New ScoreFloor Tile", menuName = "Dalronor/ScoreFloor")]
    public class ScoreFloorTile : TileBase
    {
        #region API
        public Sprite NormalSprite;
        public Sprite CollectedSprite;
        public Sprite EndSprite;
        public GameObject ScoreObject;
        public GameObject EndEffect;
        public Tile.ColliderType ColliderType;

        // 均衡动画频率（2个sprite为1周期）
        public float AnimSpeed = 10;

        // 错开时间比例[0f~1f]
        public float AnimStartTimeRate = 0.5f;
        public Sprite[] NormalSprites;
        public Sprite[] CollectedSprites;
        public Sprite[] EndSprites;
        #endregion

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = this.NormalSprite;
            tileData.gameObject = this.ScoreObject;
            // Collision comes from the asset's ColliderType field, so each ScoreFloor asset can be
            // made solid or passable on its own.
            tileData.colliderType = this.ColliderType;
            tileData.flags = TileFlags.LockTransform;
            tileData.transform = Matrix4x4.identity;
        }

        public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
        {
            if (go != null)
            {
                go.transform.position += tilemap.GetComponent<Tilemap>().tileAnchor / 2;
            }

            return base.StartUp(position, tilemap, go);
        }
    }
}
