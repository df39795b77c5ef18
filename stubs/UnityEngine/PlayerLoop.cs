// Stand-in for the Unity player loop: the scene's objects, Awake/Start/Update/OnDestroy found by
// name at any access level, coroutines, end-of-frame destruction and Instantiate's cloning, at a
// fixed frame time of 1/60 s. The start and the tests drive it; the game never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal int m_resumeFrame;
        internal float m_resumeTime;
    }

    public class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> s_scheduled = new List<KeyValuePair<float, Action>>();
        private static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();

        internal static int s_frame;

        #region Driving
        /// <summary>
        /// Puts a layout file's objects in the scene, then runs Awake on them, as a scene load does.
        /// </summary>
        public static void LoadScene(string path)
        {
            var roots = Resources.LoadLayout(path);
            foreach (var root in roots) PlaceInScene(root);
            foreach (var root in roots) if (root.activeInHierarchy) AwakeHierarchy(root);
        }

        public static void Run(float seconds)
        {
            Step(Mathf.CeilToInt(seconds / FrameTime - 0.001f));
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// Unloads the scene and clears the device and the stand-ins, as a fresh start of the player.
        /// PlayerPrefs stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                foreach (var b in go.m_components.OfType<Behaviour>().Where(b => b.m_awoken).ToArray()) Send(b, "OnDestroy");
            foreach (var go in s_objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_destroyQueue.Clear();
            s_coroutines.Clear();
            s_scheduled.Clear();
            s_frame = 0;
            Input.Reset();
            Handheld.VibrateCount = 0;
            Application.platform = Application.s_machinePlatform;
            DG.Tweening.DOTween.s_tweens.Clear();
            ETCInput.s_touchPads.Clear();
            Polymer.PolyBaseApi.ResetAds();
            Purchasing.UnityPurchasing.ResetStore();
        }

        /// <summary>
        /// Runs an action at a later frame; the device stand-ins use it for what takes time.
        /// </summary>
        internal static void Invoke(float delay, Action action)
        {
            s_scheduled.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
        }
        #endregion

        #region Frame
        private static void Frame()
        {
            s_frame++;
            var behaviours = new List<Behaviour>();
            foreach (var go in s_objects.ToArray())
            {
                if (go && go.activeInHierarchy) behaviours.AddRange(go.m_components.OfType<Behaviour>().Where(b => b.m_awoken));
            }
            foreach (var b in behaviours)
            {
                if (!b.m_started && IsLive(b))
                {
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
            // Unity also sends LateUpdate and FixedUpdate; this loop never does.
            foreach (var b in behaviours)
            {
                if (b.m_started && IsLive(b)) Send(b, "Update");
            }
            foreach (var co in s_coroutines.ToArray())
            {
                // A disabled owner loses its coroutines here too; in Unity disabling the component
                // leaves them running, and only deactivating or destroying the object stops them.
                if (!IsLive(co.m_owner)) s_coroutines.Remove(co);
                else if (s_frame >= co.m_resumeFrame && Time.time >= co.m_resumeTime) Advance(co);
            }
            DG.Tweening.DOTween.Tick();
            foreach (var item in s_scheduled.ToArray())
            {
                if (Time.time < item.Key) continue;
                s_scheduled.Remove(item);
                item.Value();
            }
            foreach (var obj in s_destroyQueue.ToArray()) DestroyNow(obj);
            s_destroyQueue.Clear();
        }

        private static bool IsLive(Behaviour b)
        {
            return b && b.gameObject && b.gameObject.activeInHierarchy && b.enabled;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                s_coroutines.Remove(co);
                return;
            }
            co.m_resumeFrame = s_frame + 1;
            // Any other yielded value waits one frame; Unity waits for a yielded coroutine or
            // enumerator to finish first.
            var wait = co.m_routine.Current as WaitForSeconds;
            co.m_resumeTime = wait == null ? 0 : Time.time + wait.m_seconds;
        }
        #endregion

        #region Objects
        internal static void PlaceInScene(GameObject go)
        {
            go.m_inScene = true;
            s_objects.Add(go);
            foreach (var child in go.transform.m_children) PlaceInScene(child.gameObject);
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            foreach (var c in go.m_components.ToArray()) Awake(c);
            foreach (var child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf) AwakeHierarchy(child.gameObject);
            }
        }

        internal static void Awake(Component c)
        {
            if (!(c is Behaviour b) || b.m_awoken) return;
            b.m_awoken = true;
            Send(b, "Awake");
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_components.ToArray()) DestroyNow(c);
                go.m_destroyed = true;
                go.transform.m_parent?.m_children.Remove(go.transform);
                s_objects.Remove(go);
                return;
            }
            if (obj is Behaviour b && b.m_awoken) Send(b, "OnDestroy");
            obj.m_destroyed = true;
            if (obj is Component c2 && !(obj is Transform)) c2.gameObject.m_components.Remove(c2);
        }

        /// <summary>
        /// Calls a message method declared anywhere in the class chain, at any access level. An
        /// exception is logged and the loop goes on, as in Unity.
        /// </summary>
        internal static void Send(Behaviour target, string message)
        {
            var type = target.GetType();
            string key = type.FullName + "." + message;
            if (!s_messages.TryGetValue(key, out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// Clones a hierarchy: fresh components with their public and [SerializeField] fields
        /// copied, references into the hierarchy pointing into the clone; then Awake on the clone.
        /// </summary>
        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var root = CloneTree(original, map);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            PlaceInScene(root);
            if (root.activeInHierarchy) AwakeHierarchy(root);
            return root;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, false) { tag = original.tag, m_activeSelf = original.m_activeSelf };
            if (original.transform is RectTransform) go.UseTransform(new RectTransform());
            var t = go.transform;
            t.localPosition = original.transform.localPosition;
            t.localScale = original.transform.localScale;
            t.rotation = original.transform.rotation;
            map[original] = go;
            map[original.transform] = t;
            foreach (var c in original.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.m_children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_parent = t;
                t.m_children.Add(childCopy.transform);
            }
            return go;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // [NonSerialized] public fields are copied here too, unlike Unity, which
                    // leaves them at their initial values in the clone.
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                // Dictionaries are copied here; Unity does not serialize them, so its clone keeps
                // the field's initial value.
                case IDictionary dict:
                    var dictCopy = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict) dictCopy[e.Key] = CopyValue(e.Value, map);
                    return dictCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                default:
                    // Other reference values are shared with the original, unlike Unity, which
                    // copies a [Serializable] class instance.
                    return value;
            }
        }
        #endregion
    }
}
