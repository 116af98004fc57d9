// Stand-in for Unity's player loop: frames, script messages, coroutines, Instantiate and Destroy, run headless.
// The host and the tests drive it with Engine.tick; Engine.reset clears the scene between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime;
        public static int frameCount;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal float _wakeAt;
        internal int _frame = -1;
        internal Coroutine _waitFor;
        internal bool _done;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> _objs = new List<GameObject>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Object> _toDestroy = new List<Object>();

        /// <summary>The live scene objects, in the order they were made.</summary>
        public static IEnumerable<GameObject> objects => _objs;

        /// <summary>One frame: Start, Update, coroutines, then the destroys asked for in it.</summary>
        public static void tick(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            var live = _objs.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
            foreach (var mb in live)
            {
                if (!mb._started && running(mb))
                {
                    mb._started = true;
                    mb.send("Start");
                }
            }
            foreach (var mb in live)
            {
                if (running(mb)) mb.send("Update");
            }
            foreach (var co in _coroutines.ToArray()) step(co);
            while (_toDestroy.Count > 0)
            {
                var list = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (var obj in list) destroyNow(obj);
            }
        }

        /// <summary>Destroys every scene object at once; loaded assets stay cached.</summary>
        public static void reset()
        {
            foreach (var go in _objs.Where(g => g.transform.parent == null).ToArray()) destroyNow(go);
            _coroutines.Clear();
            _toDestroy.Clear();
        }

        static bool running(MonoBehaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            _coroutines.Add(co);
            step(co);
            return co;
        }

        static void step(Coroutine co)
        {
            if (co._owner == null || !co._owner.gameObject.activeInHierarchy)
            {
                end(co);
                return;
            }
            if (co._frame == Time.frameCount || Time.time < co._wakeAt || (co._waitFor != null && !co._waitFor._done)) return;
            co._frame = Time.frameCount;
            co._waitFor = null;
            while (co._stack.Count > 0)
            {
                var top = co._stack.Peek();
                if (!top.MoveNext())
                {
                    co._stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co._stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co._wakeAt = Time.time + wait._seconds;
                        return;
                    case Coroutine other:
                        co._waitFor = other;
                        return;
                    default:
                        return;
                }
            }
            end(co);
        }

        static void end(Coroutine co)
        {
            co._done = true;
            _coroutines.Remove(co);
        }

        /// <summary>Awake once, then OnEnable, for a script whose object became active.</summary>
        internal static void wake(MonoBehaviour mb)
        {
            if (mb == null) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                mb.send("Awake");
            }
            if (running(mb)) mb.send("OnEnable");
        }

        internal static void activate(GameObject go, bool on)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (go.activeInHierarchy != on) return;
                if (on) wake(mb);
                else if (mb._awoken && mb.enabled) mb.send("OnDisable");
            }
            foreach (var child in go.transform._children.ToArray())
            {
                if (child.gameObject._active) activate(child.gameObject, on);
            }
        }

        internal static void destroyLater(Object obj)
        {
            if (obj != null) _toDestroy.Add(obj);
        }

        static void destroyNow(Object obj)
        {
            // Passing a component makes this cast throw, whereas Unity's Destroy removes just that
            // component from its object.
            var go = (GameObject)obj;
            if (go == null) return;
            var all = subtree(go).ToArray();
            foreach (var g in all)
            {
                bool active = g.activeInHierarchy;
                foreach (var mb in g.GetComponents<MonoBehaviour>().Where(c => c._awoken))
                {
                    if (active && mb.enabled) mb.send("OnDisable");
                    mb.send("OnDestroy");
                }
            }
            go.transform._parent?._children.Remove(go.transform);
            foreach (var g in all)
            {
                g._dead = true;
                g._comps.ForEach(c => c._dead = true);
                _objs.Remove(g);
            }
        }

        static IEnumerable<GameObject> subtree(GameObject go) =>
            new[] { go }.Concat(go.transform._children.SelectMany(c => subtree(c.gameObject)));

        /// <summary>Instantiate: clones the hierarchy, copies the serialized fields and points references inside it at the clones.</summary>
        internal static T clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            var src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = copyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) copyFields(pair.Key, pair.Value, map);
            }
            if (parent != null) root.transform.SetParent(parent, false);
            if (pose != null)
            {
                root.transform.position = pose.Value.Item1;
                root.transform.rotation = pose.Value.Item2;
            }
            if (root.activeInHierarchy) activate(root, true);
            return (T)map[original];
        }

        static GameObject copyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false, src.transform is RectTransform) { _active = src._active, layer = src.layer, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform._pos = src.transform._pos;
            go.transform._rot = src.transform._rot;
            go.transform._scale = src.transform._scale;
            foreach (var c in src._comps.Skip(1))
            {
                map[c] = go.attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (var child in src.transform._children)
            {
                copyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Public or [SerializeField] instance fields, up the type hierarchy.</summary>
        internal static IEnumerable<FieldInfo> serialized(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unlike Unity's serializer, this also takes public fields marked
                    // [NonSerialized] and readonly fields, so Instantiate copies those too.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void copyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in serialized(src.GetType())) f.SetValue(dst, copy(f.GetValue(src), map));
        }

        static object copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var arr = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(copy(array.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var res = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) res.Add(copy(item, map));
                    return res;
            }
            var type = value.GetType();
            // Instances of classes without [Serializable] are passed on as the same reference, so
            // the original and the clone share them; Unity does not serialize such fields, so its
            // clone keeps the value from its own field initializer.
            if (!type.IsClass || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var clone = Activator.CreateInstance(type, true);
            copyFields(value, clone, map);
            return clone;
        }
    }
}
