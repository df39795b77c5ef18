/*
 * Plays whole levels through the loaded scene. Each test starts the game at a saved level, swipes
 * or taps, and advances the loop by chosen times. It then checks the player's cell and state, the
 * collected floors, the shown panels, the effects and the sound lines in the log. Level indices
 * start at 0, and on level index 1 the player starts at (-2,-1).
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Dalronor.Game;
using Dalronor.UI;
using static Dalronor.Game.GameMgr;

namespace Dalronor.Tests
{
    /// <summary>
    /// Start, slide, complete, guide and camera, through the scene layout as the start loads it.
    /// </summary>
    public class PlayTests : GameTest
    {
        [Fact]
        public void StartSetsUpTheGameAndPlaysLevelOneWithTheGuide()
        {
            // Loads the scene without running a frame, so the opening effect can be seen before
            // the first second passes.
            PlayerLoop.LoadScene("Scenes/Main");
            Assert.Single(Effects("opening_0"));
            PlayerLoop.Run(1);

            Assert.Equal(MissionState.PLAYING, Game.State);
            Assert.Equal(new[] { "map_001", "map_002", "map_003" }, Game.LevelData.Maps);
            Assert.Equal(0, Game.Level);
            Assert.Equal(Cell(-1, -1), PlayerCell);
            Assert.NotNull(Object.FindObjectOfType<UIPanelGuide>());
            Assert.Empty(Effects("opening_0"));
            // Starting also opens the bottom banner and logs one crash-report init and one
            // purchasing init.
            Assert.Equal(new[] { "game_bottom_ad" }, Polymer.PolyBaseApi.Banners);
            Assert.Equal(1, Logged("[Bugly] InitWithAppId"));
            Assert.Equal(1, Logged("[Purchasing] initialized: p_remove_ads"));
            Assert.Same(Camera.main, InputController.Instance.GetComponentInChildren<Canvas>().worldCamera);
        }

        [Fact]
        public void SwipeSlidesToTheLastFloorCollectingWithSoundsEffectsAndAnimations()
        {
            StartGame(1);
            var player = Game.Player;
            // With 0 seconds the move animation is checked at once. At 0.1 s the player is
            // stopping with a hit effect, and 0.2 s later it is idle at (-2,1), having passed two
            // floors, each with its own collect sound.
            Swipe(0, 1, 0);
            Assert.Equal("player_move_up", player.Anim.currentState);
            PlayerLoop.Run(0.1f);
            Assert.Equal(Player.ActState.STOPING, player.State);
            Assert.Single(Effects("hit_dirty_v_0"));
            PlayerLoop.Run(0.2f);

            Assert.Equal(Player.ActState.IDLE, player.State);
            Assert.Equal("player_idle_up", player.Anim.currentState);
            Assert.Equal(Cell(-2, 1), PlayerCell);
            Assert.Equal(2, Collected);
            Assert.Equal(1, Logged("PlayOneShot move"));
            Assert.Equal(2, Logged("PlayOneShot collect"));

            bool trail = false;
            Swipe(1, 0, 0);
            // Steps one frame at a time while sliding, because the trail effect only lives during
            // the slide. After the slide no trail is left and 6 floors are collected.
            while (player.State == Player.ActState.SLIDING)
            {
                PlayerLoop.Step();
                trail |= Effects("trailing_h_0").Length > 0;
            }
            Assert.True(trail);
            Assert.Empty(Effects("trailing_h_0"));
            Assert.Equal(6, Collected);
        }

        [Fact]
        public void SwipeIntoAWallOrWhileSlidingMovesNothing()
        {
            StartGame(1);
            // From (-2,-1), a left swipe meets a wall at once, so nothing moves and no move sound
            // plays.
            Swipe(-1, 0);
            Assert.Equal(Cell(-2, -1), PlayerCell);
            Assert.Equal(0, Logged("PlayOneShot move"));

            Swipe(0, 1, 0);
            // This right swipe comes while the up slide is still running and is dropped, leaving
            // the player at (-2,1).
            Swipe(1, 0);
            Assert.Equal(Cell(-2, 1), PlayerCell);
            Assert.Equal(Player.ActState.IDLE, Game.Player.State);
        }

        [Fact]
        public void LastFloorCompletesTheLevelAndATapLoadsTheNext()
        {
            StartGame(1);
            Swipe(0, 1);
            Swipe(1, 0);
            // Up, right, then down from (2,1) ends on the last floor at (2,-1); the loop steps
            // frames until the state changes.
            Swipe(0, -1, 0);
            while (Game.State != MissionState.COMPLETE) PlayerLoop.Step();

            Assert.Equal(Cell(2, -1), PlayerCell);
            Assert.Equal("player_mission_complete", Game.Player.Anim.currentState);
            Assert.Equal(1, Handheld.VibrateCount);
            Assert.NotNull(Object.FindObjectOfType<CompleteEffect>());
            Assert.True(Shown("Complete"));
            // Half a second in, the floor next to the last cell shows floor_end and a farther
            // floor does not yet. "TapToNext" only appears 2 s later, together with
            // COMPLETE_FINISHED.
            PlayerLoop.Run(0.5f);
            var floors = Object.FindObjectsOfType<ScoreFloor>();
            var near = floors.First(f => Game.GetMap().WorldToCell(f.transform.position) == Cell(2, 0));
            var far = floors.First(f => Game.GetMap().WorldToCell(f.transform.position) == Cell(-2, 0));
            Assert.Equal("floor_end", near.GetComponent<SpriteRenderer>().sprite.name);
            Assert.NotEqual("floor_end", far.GetComponent<SpriteRenderer>().sprite.name);
            Assert.False(Shown("TapToNext"));

            PlayerLoop.Run(2);
            Assert.Equal(MissionState.COMPLETE_FINISHED, Game.State);
            Assert.True(Shown("TapToNext"));
            Assert.Equal(2, Logged("PlayOneShot complete_dog_01"));
            // The tap loads level index 2 and saves 2 under key_level.
            Tap();
            Assert.Equal(2, Game.Level);
            Assert.Equal(MissionState.PLAYING, Game.State);
            Assert.False(Shown("Complete"));
            Assert.Equal(2, PlayerPrefs.GetInt("key_level"));
        }

        [Fact]
        public void ARestartContinuesAtTheSavedLevel()
        {
            StartGame();
            // On level 0, right then up completes the level. The tap saves level 1, which Restart
            // then loads as map_002 without the guide.
            Swipe(1, 0);
            Swipe(0, 1);
            PlayerLoop.Run(2);
            Tap();
            Restart();

            Assert.Equal(1, Game.Level);
            Assert.Equal("map_002(Clone)", Game.GetMap().name);
            Assert.Null(Object.FindObjectOfType<UIPanelGuide>());
        }

        [Fact]
        public void PastTheLastMapLevelsGoOnWithALoopMapSavedAsTheRealLevel()
        {
            // Level 2 uses map_003, the last of three maps. The next level, 3, reuses map_003 with
            // RealLevel 2, and a restart comes back to level 3 on the same map.
            StartGame(2);
            CompleteLevel();
            Tap();
            Assert.Equal(3, Game.Level);
            Assert.Equal(2, Game.RealLevel);
            Assert.Equal("map_003(Clone)", Game.GetMap().name);

            Restart();
            Assert.Equal(3, Game.Level);
            Assert.Equal("map_003(Clone)", Game.GetMap().name);
        }

        [Fact]
        public void GuideLetsOnlyARightThenAnUpSwipeMoveThePlayer()
        {
            StartGame();
            // Under the guide, the first move must be right: this up swipe, and the left one after
            // the right, leave the player in place. The closing up swipe ends the level at (1,1)
            // and removes the guide.
            Swipe(0, 1);
            Assert.Equal(Cell(-1, -1), PlayerCell);
            Swipe(1, 0);
            Assert.Equal(Cell(1, -1), PlayerCell);
            Swipe(-1, 0);
            Assert.Equal(Cell(1, -1), PlayerCell);
            Assert.NotNull(Object.FindObjectOfType<UIPanelGuide>());
            Swipe(0, 1);

            Assert.Equal(Cell(1, 1), PlayerCell);
            Assert.Null(Object.FindObjectOfType<UIPanelGuide>());
            Assert.Equal(MissionState.COMPLETE, Game.State);
        }

        [Fact]
        public void EachMissionStartFitsTheCameraToTheLevel()
        {
            StartGame(2);
            // Level index 2 gives an orthographic size of 6.5 and level 1 gives 5, applied when
            // the loaded mission starts.
            Assert.Equal(6.5f, Camera.main.orthographicSize);
            Game.LoadLevel(1);
            PlayerLoop.Run(1);
            Assert.Equal(5f, Camera.main.orthographicSize);
        }
    }
}
