// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, ScriptableObject), run headless by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool _dead;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a._dead, bn = (object)b == null || b._dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Engine.clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.clone(original, null, (position, rotation));
        public static void Destroy(Object obj) => Engine.destroyLater(obj);
        /// <summary>
        /// The empty body makes this do nothing in this stub, while Unity keeps the object alive
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _comps = new List<Component>();
        internal bool _active = true, _isAsset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool isAsset, bool isRect)
        {
            this.name = name;
            _isAsset = isAsset;
            attach(isRect ? new RectTransform() : new Transform());
            if (!isAsset) Engine._objs.Add(this);
        }

        public Transform transform => (Transform)_comps[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !_isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component attach(Component c)
        {
            c._go = this;
            _comps.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)attach(Activator.CreateInstance<T>());
            if (activeInHierarchy) Engine.wake(c as MonoBehaviour);
            return c;
        }

        public Component GetComponent(Type type) => _comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => _comps.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var child in transform._children)
            {
                c = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Engine.activate(this, !was);
        }

        public void SendMessage(string method)
        {
            // When no component has the method, nothing happens here, while Unity's default
            // SendMessage logs an error for a missing receiver.
            foreach (var mb in GetComponents<MonoBehaviour>()) mb.send(method);
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls the method of that name, public or not, found up the type hierarchy.</summary>
        internal void send(string method)
        {
            var key = (GetType(), method);
            if (!_methods.TryGetValue(key, out var info))
            {
                for (var t = GetType(); info == null && t != null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _methods[key] = info;
            }
            info?.Invoke(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.startCoroutine(this, routine);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The arguments are dropped in this stub, while Unity's RangeAttribute keeps them in its
        /// min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
