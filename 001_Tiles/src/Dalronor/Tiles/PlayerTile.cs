/*
 * Describes a tilemap tile that paints DefaultSprite and spawns PlayerGameObject in its cell with
 * no collider and a locked identity transform, then moves the spawned object once the tilemap
 * hands it over.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Dalronor.Tiles
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Player Tile", menuName = "Dalronor/玩家")]
    public class PlayerTile : TileBase
    {
        #region API
        public Sprite DefaultSprite;
        public GameObject PlayerGameObject;
        public GameObject EndEffect;

        // 均衡动画频率（2个sprite为1周期）
        public float AnimSpeed = 10;

        // 错开时间比例[0f~1f]
        public float AnimStartTimeRate = 0.5f;
        public Sprite[] EndSprites;
        #endregion

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = this.DefaultSprite;
            tileData.gameObject = this.PlayerGameObject;
            tileData.colliderType = Tile.ColliderType.None;
            tileData.flags = TileFlags.LockTransform;
            tileData.transform = Matrix4x4.identity;
        }

        public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
        {
            if (go != null)
            {
                // Shifts the spawned object by half the tilemap's tile anchor; with the default
                // anchor (0.5, 0.5, 0) it moves by (0.25, 0.25, 0).
                go.transform.position += tilemap.GetComponent<Tilemap>().tileAnchor / 2;
            }

            return base.StartUp(position, tilemap, go);
        }
    }
}
