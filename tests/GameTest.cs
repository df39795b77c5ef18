/*
 * Base for the xUnit test classes here. The constructor points PlayerPrefs at a file in the temp
 * folder and empties it, then resets the player loop and the RSSingleton instances of SdkMgr,
 * IapMgr and SettingMgr. Only after that does it redirect Console output into a string buffer, so
 * output from the reset is not counted. The helpers drive input as the start does and then advance
 * the loop, and Log, Logged and Effects read back what happened. The console, the loop and the
 * singletons are static, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Dalronor.Game;
using RendalioRes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalronor.Tests
{
    /// <summary>
    /// Each test starts from a fresh player: no scene, no saved data, fresh game singletons, and the
    /// log captured. A logged exception fails the test.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the real console back; without it, later tests would keep
        /// writing into this test's buffer.
        /// </summary>
        private readonly TextWriter m_stdout = Console.Out;
        private readonly StringWriter m_log = new StringWriter();

        protected GameTest()
        {
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "dalronor-tests", "PlayerPrefs.json");
            PlayerPrefs.DeleteAll();
            PowerOn();
            Console.SetOut(m_log);
        }

        public void Dispose()
        {
            Console.SetOut(m_stdout);
            PlayerLoop.Reset();
            Assert.DoesNotContain("[Exception]", Log);
        }

        private static void PowerOn()
        {
            PlayerLoop.Reset();
            foreach (var type in new[] { typeof(RSSingleton<SdkMgr>), typeof(RSSingleton<IapMgr>), typeof(RSSingleton<SettingMgr>) })
            {
                // Sets each listed singleton's private static m_instance to null through
                // reflection. Restart uses the same step, so a restart gets fresh managers while
                // PlayerPrefs is left as saved.
                type.GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        protected string Log { get { return m_log.ToString(); } }

        /// <summary>
        /// Regex.Escape makes the text literal, so the brackets and dot in "[Error] Not support."
        /// match themselves; the count is of non-overlapping matches in the whole captured log.
        /// </summary>
        protected int Logged(string text) { return Regex.Matches(Log, Regex.Escape(text)).Count; }

        protected static GameMgr Game { get { return GameMgr.Instance; } }

        /// <summary>
        /// Loads the layout as the start does, at a saved level index.
        /// </summary>
        protected static void StartGame(int level = 0)
        {
            // Level 0 writes nothing, so Restart keeps whatever key_level earlier play saved,
            // while the constructor's DeleteAll lets a fresh test start at level 0.
            if (level > 0) PlayerPrefs.SetInt("key_level", level);
            PlayerLoop.LoadScene("Scenes/Main");
            PlayerLoop.Run(1);
        }

        /// <summary>
        /// Quits and starts the game again; saved data stays.
        /// </summary>
        protected static void Restart()
        {
            PowerOn();
            StartGame();
        }

        /// <summary>
        /// Tests pass 0 seconds to look at the player right after the swipe, before the slide has
        /// ended.
        /// </summary>
        protected static void Swipe(float x, float y, float seconds = 1)
        {
            ETCInput.GetControlTouchPad("GameTouchPad").Swipe(new Vector2(x, y));
            PlayerLoop.Run(seconds);
        }

        protected static void Tap()
        {
            Input.ReleaseMouseButton();
            PlayerLoop.Run(1);
        }

        protected static T Find<T>(string name) where T : Component
        {
            var go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        protected static bool Shown(string name) { return GameObject.Find(name) != null; }

        protected static void Click(string name)
        {
            Find<Button>(name).onClick.Invoke();
            PlayerLoop.Run(1);
        }

        /// <summary>
        /// Turns the player's world position into a cell of the current map, so positions compare
        /// as whole cells such as Cell(-2, 1).
        /// </summary>
        protected static Vector3Int PlayerCell { get { return Game.GetMap().WorldToCell(Game.Player.transform.position); } }

        protected static int Collected { get { return Game.GetScoreSet().Count(Game.IsCollected); } }

        protected static Vector3Int Cell(int x, int y) { return new Vector3Int(x, y, 0); }

        /// <summary>
        /// Picks effects by the name of their first frame, so "hit_dirty_v_0" finds every running
        /// effect of that clip.
        /// </summary>
        protected static SpriteEffect[] Effects(string firstFrame)
        {
            return UnityEngine.Object.FindObjectsOfType<SpriteEffect>().Where(e => e.Frames[0].name == firstFrame).ToArray();
        }

        /// <summary>
        /// Collects every floor through the game, then waits until "tap to next" shows.
        /// </summary>
        protected static void CompleteLevel()
        {
            foreach (var cell in Game.GetScoreSet().ToArray()) Game.Collect(cell);
            // 2.5 seconds covers the 0.5 s and 2 s waits after which PlayTests see "TapToNext"
            // appear.
            PlayerLoop.Run(2.5f);
        }
    }
}
