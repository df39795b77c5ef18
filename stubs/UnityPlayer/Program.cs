// The start, standing in for the Unity player: it loads the scene layout so that App.Awake starts
// the game, then reads typed commands, one a line, runs the frames each takes (at least one second
// of game time) and prints what the screen shows.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Dalronor.Game;
using Dalronor.Tiles;

namespace UnityPlayer
{
    public static class Program
    {
        private const string HELP = "commands: left | right | up | down | tap | click NAME | toggle NAME | type NAME TEXT | wait SECONDS | quit";

        public static void Main()
        {
            PlayerLoop.LoadScene("Scenes/Main");
            PlayerLoop.Run(1f);
            Console.WriteLine(HELP);
            Console.WriteLine("map: # wall  . floor  o collected  + start  @ player");
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") return;
                float seconds = 1f;
                string error = Command(words, ref seconds);
                if (error != null)
                {
                    Console.WriteLine(error);
                    continue;
                }
                PlayerLoop.Run(Math.Max(seconds, 1f));
                Print();
            }
        }

        /// <summary>
        /// Feeds one command to the device; an error text when it can't.
        /// </summary>
        private static string Command(string[] words, ref float seconds)
        {
            string name = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "left": return Swipe(new Vector2(-1, 0));
                case "right": return Swipe(new Vector2(1, 0));
                case "up": return Swipe(new Vector2(0, 1));
                case "down": return Swipe(new Vector2(0, -1));
                case "tap":
                    Input.ReleaseMouseButton();
                    return null;
                case "click":
                    var button = Shown<Button>(name);
                    if (button == null) return "no button " + name + " shown";
                    button.onClick.Invoke();
                    return null;
                case "toggle":
                    var toggle = Shown<Toggle>(name);
                    if (toggle == null) return "no toggle " + name + " shown";
                    toggle.isOn = !toggle.isOn;
                    return null;
                case "type":
                    var text = Shown<Text>(name);
                    if (text == null) return "no text field " + name + " shown";
                    text.text = words.Length > 2 ? words[2] : "";
                    return null;
                case "wait":
                    return float.TryParse(name, out seconds) ? null : "wait takes seconds";
            }
            return HELP;
        }

        private static string Swipe(Vector2 axis)
        {
            var pad = ETCInput.GetControlTouchPad("GameTouchPad");
            if (pad == null) return "no touch pad";
            pad.Swipe(axis);
            return null;
        }

        private static T Shown<T>(string name) where T : Component
        {
            var go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        #region Screen
        private static void Print()
        {
            var gm = GameMgr.Instance;
            var level = GameObject.Find("LevelName");
            var sb = new StringBuilder();
            sb.AppendLine("----------------------------------------");
            sb.AppendFormat("{0} | {1} | floors {2}/{3}", level ? level.GetComponent<Text>().text : "-", gm.State,
                gm.GetScoreSet().Count(gm.IsCollected), gm.GetScoreSet().Count).AppendLine();
            var root = GameObject.Find("UIRoot");
            for (int i = 0; root && i < root.transform.childCount; i++)
            {
                var panel = root.transform.GetChild(i).gameObject;
                if (panel.activeInHierarchy) sb.Append(panel.name).Append(':').Append(Describe(panel.transform)).AppendLine();
            }
            sb.AppendFormat("banners: {0} | ad: {1}", string.Join(", ", Polymer.PolyBaseApi.Banners), Polymer.PolyBaseApi.ShowingAd ?? "-").AppendLine();
            DrawMap(gm, sb);
            Console.Write(sb);
        }

        private static string Describe(Transform t)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < t.childCount; i++)
            {
                var go = t.GetChild(i).gameObject;
                if (!go.activeInHierarchy) continue;
                var toggle = go.GetComponent<Toggle>();
                var text = go.GetComponent<Text>();
                var image = go.GetComponent<Image>();
                var anim = go.GetComponent<Animation>();
                sb.Append(' ').Append(go.name);
                if (toggle) sb.Append(toggle.isOn ? "[on]" : "[off]");
                if (text) sb.AppendFormat("=\"{0}\"", text.text);
                if (image && image.sprite) sb.AppendFormat("({0})", image.sprite.name);
                if (anim) sb.AppendFormat("({0})", anim.currentState);
                if (go.transform.rotation.z != 0) sb.Append("(shaking)");
                sb.Append(Describe(go.transform));
            }
            return sb.ToString();
        }

        private static void DrawMap(GameMgr gm, StringBuilder sb)
        {
            var map = gm.GetMap();
            var bounds = map.cellBounds;
            var player = gm.Player ? map.WorldToCell(gm.Player.transform.position) : new Vector3Int(int.MinValue, 0, 0);
            for (int y = bounds.yMax - 1; y >= bounds.yMin; y--)
            {
                for (int x = bounds.xMin; x < bounds.xMax; x++)
                {
                    var cell = new Vector3Int(x, y, 0);
                    var tile = map.GetTile(cell);
                    sb.Append(cell == player ? '@'
                        : tile is WallTile ? '#'
                        : tile is PlayerTile ? '+'
                        : tile is ScoreFloorTile ? (gm.IsCollected(cell) ? 'o' : '.')
                        : ' ');
                }
                sb.AppendLine();
            }
        }
        #endregion
    }
}
