/*
 * Exercises single parts outside the scene. It calls the path generators and the map list
 * directly, builds small tilemaps by hand, and steps the player loop to time sprite clips, effects
 * and vibration. Most checks compare sprite names, log counts or cells against numbers worked out
 * from the fixed inputs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using Dalronor.Game;
using Dalronor.Tiles;
using Minevia;

namespace Dalronor.Tests
{
    /// <summary>
    /// Path generation, the map list, tiles, sprite animation and the vibrate test.
    /// </summary>
    public class PartsTests : GameTest
    {
        /// <summary>
        /// Position (1,2) and size 3 by 2 cover x 1 to 3 and y 2 to 3, which is six cells, so 6
        /// points fit and 7 are refused.
        /// </summary>
        private static readonly BoundsInt Bounds = new BoundsInt(new Vector3Int(1, 2, 0), new Vector3Int(3, 2, 1));

        [Fact]
        public void CreatePathsDrawsThatManyDifferentPointsWithinTheBounds()
        {
            var paths = MineviaMoney.CreatePaths(Cell(0, 0), Bounds, 6, out var points);
            Assert.Equal(6, points.Count);
            // For CreatePaths, the returned cells and the drawn points are the same set.
            Assert.True(paths.SetEquals(points));
            Assert.All(points, p => Assert.True(p.x >= 1 && p.x <= 4 && p.y >= 2 && p.y <= 4));
        }

        [Fact]
        public void CreatePathsRefusesOneRowBoundsAndMorePointsThanCells()
        {
            var thin = new BoundsInt(Cell(0, 0), new Vector3Int(4, 1, 1));
            // A bounds one row high is refused, and so are 7 points in the six-cell Bounds. Each
            // refusal returns null and logs one error, three in all.
            Assert.Null(MineviaMoney.CreatePaths(Cell(0, 0), thin, 2, out _));
            Assert.Null(MineviaMoney.CreatePaths(Cell(0, 0), Bounds, 7, out _));
            Assert.Null(MineviaMoney.CreatePaths1(Cell(0, 0), thin, 2, out _));
            Assert.Equal(3, Logged("[Error] Not support."));
        }

        [Fact]
        public void CreatePaths1ReturnsTheCellsOfItsSegmentsWithTheirEndsAsPoints()
        {
            var start = new Vector3Int(2, 3, 0);
            var paths = MineviaMoney.CreatePaths1(start, Bounds, 5, out var points);

            Assert.Equal(5, points.Count);
            var cells = new HashSet<Vector3Int>();
            var from = start;
            foreach (var end in points)
            {
                // Each segment must run along exactly one axis, with one coordinate equal and the
                // other not, so diagonal and zero-length segments fail.
                Assert.True((end.x == from.x) != (end.y == from.y));
                // Adds each cell after stepping towards end, so a segment counts its end but not
                // its start: from (2,3) to (4,3) it adds (3,3) and (4,3). The union over all
                // segments must equal what CreatePaths1 returned.
                for (var c = from; c != end; cells.Add(c))
                {
                    c.x += System.Math.Sign(end.x - from.x);
                    c.y += System.Math.Sign(end.y - from.y);
                }
                from = end;
            }
            Assert.True(cells.SetEquals(paths));
        }

        [Fact]
        public void RefreshMapListListsTheMapsUnderResources()
        {
            Assert.Equal(new[] { "map_001", "map_002", "map_003" }, LevelStore.RefreshMapList(false).Maps);
        }

        [Fact]
        public void WallTileJoinsEveryTileButNotAnEmptyCell()
        {
            var map = new GameObject("map").AddComponent<Tilemap>();
            var wall = Resources.Load<WallTile>("Tiles/wall");
            var floor = Resources.Load<ScoreFloorTile>("Tiles/floor");
            // Row 0 is wall, wall, floor, wall; row 1 is all floor; row -1 has walls under x 0 to
            // 2 only.
            foreach (var x in new[] { 0, 1, 2, 3 }) map.SetTile(new Vector3Int(x, 0, 0), x == 2 ? floor : wall);
            foreach (var x in new[] { 0, 1, 2, 3 }) map.SetTile(new Vector3Int(x, 1, 0), floor);
            foreach (var x in new[] { 0, 1, 2 }) map.SetTile(new Vector3Int(x, -1, 0), wall);
            map.RefreshAllTiles();

            // Cell (1,0) has a wall to its left, floor to its right, floor above and wall below,
            // so all four sides are filled and it takes wall_inner. Cell (3,0) has nothing to its
            // right or below it, so it takes wall_edge.
            Assert.Equal("wall_inner", map.GetSprite(new Vector3Int(1, 0, 0)).name);
            Assert.Equal("wall_edge", map.GetSprite(new Vector3Int(3, 0, 0)).name);
        }

        [Fact]
        public void PlayerAndFloorTilesGiveTheirDataAndCentreTheirObjects()
        {
            var grid = new GameObject("Grid").AddComponent<Grid>();
            // With cells of 0.5, a cell's centre is its index times 0.5 plus 0.25. Cell (2,1)
            // gives (1.25, 0.75) and cell (3,1) gives (1.75, 0.75), which the last checks expect
            // for the spawned objects.
            grid.cellSize = new Vector3(0.5f, 0.5f, 0);
            var map = new GameObject("map").AddComponent<Tilemap>();
            map.transform.SetParent(grid.transform);
            var player = Resources.Load<PlayerTile>("Tiles/player");
            var floor = Resources.Load<ScoreFloorTile>("Tiles/floor");
            map.SetTile(new Vector3Int(2, 1, 0), player);
            map.SetTile(new Vector3Int(3, 1, 0), floor);
            // One frame passes before the spawned PlayerBornCell and ScoreCell are looked up.
            PlayerLoop.Step();

            var data = new TileData();
            // Null is passed for the tilemap, so these tiles must fill their data without one.
            player.GetTileData(Cell(0, 0), null, ref data);
            Assert.Equal((player.DefaultSprite, player.PlayerGameObject, Tile.ColliderType.None, TileFlags.LockTransform),
                (data.sprite, data.gameObject, data.colliderType, data.flags));
            floor.GetTileData(Cell(0, 0), null, ref data);
            Assert.Equal((floor.NormalSprite, floor.ScoreObject, floor.ColliderType), (data.sprite, data.gameObject, data.colliderType));
            Assert.Equal(new Vector3(1.25f, 0.75f, 0), Object.FindObjectOfType<PlayerBornCell>().transform.position);
            Assert.Equal(new Vector3(1.75f, 0.75f, 0), Object.FindObjectOfType<ScoreCell>().transform.position);
        }

        [Fact]
        public void SpriteUnitPlaysNamedClipsAfterTheirDelayLoopingOrHoldingTheLastFrame()
        {
            var coin = Object.Instantiate(Resources.Load<ScoreCoin>("Score/coin"));
            var actor = coin.GetComponent<SpriteRenderer>();
            var seen = new HashSet<string>();
            // Thirty frames of the default clip only ever show the two idle frames.
            for (int i = 0; i < 30; i++)
            {
                PlayerLoop.Step();
                seen.Add(actor.sprite.name);
            }
            Assert.Equal(new[] { "coin_idle_0", "coin_idle_1" }, seen.OrderBy(s => s));

            coin.AnimPlay("nothing");
            Assert.Equal(1, Logged("[Warning] [SpriteUnit] PlayAnim() - clip not found: nothing"));
            // With a 0.5 s delay, the idle frames remain at 0.4 s and the collect clip has begun
            // by 0.6 s. Two seconds later the clip holds its last frame, coin_gone, instead of
            // looping.
            coin.AnimPlay("collect", 0.5f);
            PlayerLoop.Run(0.4f);
            Assert.StartsWith("coin_idle", actor.sprite.name);
            PlayerLoop.Run(0.2f);
            Assert.Equal("coin_collect_0", actor.sprite.name);
            PlayerLoop.Run(2);
            Assert.Equal("coin_gone", actor.sprite.name);
        }

        [Fact]
        public void SpriteEffectsPlayAndDestroyThemselvesAtTheirEnd()
        {
            var hit = SpriteEffect.Create("Effect/player_hit_dirty_h");
            var trail = SpriteEffect.Create("Effect/player_trailing_01_h");
            // At 0.25 s the hit effect shows its third frame. By 0.45 s it has destroyed itself,
            // while the trail is still alive after 2.45 s.
            PlayerLoop.Run(0.25f);
            Assert.Equal("hit_dirty_h_2", hit.Actor.sprite.name);
            PlayerLoop.Run(0.2f);
            // Compares with == because a destroyed UnityEngine.Object equals null while the C#
            // reference is still set, which Assert.Null would not see.
            Assert.True(hit == null);
            PlayerLoop.Run(2);
            Assert.True(trail != null);

            Assert.Null(SpriteEffect.Create("Effect/none"));
            Assert.Equal(1, Logged("[Error] [SpriteEffect] PlayEffect() - load failed: path=Effect/none"));

            // The complete effect still exists after 4 s and is gone 0.1 s later.
            CompleteEffect.Play();
            PlayerLoop.Run(4);
            Assert.NotNull(Object.FindObjectOfType<CompleteEffect>());
            PlayerLoop.Run(0.1f);
            Assert.Null(Object.FindObjectOfType<CompleteEffect>());
        }

        [Fact]
        public void VibrateTestVibratesEveryFrameWhileTheScreenIsTouched()
        {
            new GameObject("vibrate").AddComponent<VibrateTest>();
            // Only the three frames with a touch vibrate; the three frames before and the three
            // after add nothing.
            PlayerLoop.Step(3);
            Input.touchCount = 1;
            PlayerLoop.Step(3);
            Input.touchCount = 0;
            PlayerLoop.Step(3);
            Assert.Equal(3, Handheld.VibrateCount);
        }
    }
}
