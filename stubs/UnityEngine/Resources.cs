// Stand-in for Unity's Resources: reads the game's assets as JSON files (Resources/PATH.json beside the program).
// An asset object has a "$type"; anything else is a prefab node (see the README's asset format).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static Object Load(string path)
        {
            if (_cache.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            if (json.TryGetProperty("$type", out var type))
            {
                asset = (Object)Activator.CreateInstance(typeOf(type.GetString()), true);
                asset.name = name;
                _cache[path] = asset;
                fill(asset, json, null);
                return asset;
            }
            var fills = new List<(Component, JsonElement)>();
            var root = node(json, null, false, fills);
            root.name = name;
            _cache[path] = root;
            foreach (var (comp, fields) in fills) fill(comp, fields, root);
            return root;
        }

        public static T Load<T>(string path) where T : Object
        {
            var asset = Load(path);
            return asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : asset as T;
        }

        /// <summary>
        /// The asset is loaded at once and set before the request is returned, unlike Unity, where
        /// loading runs in the background and asset is ready only when the operation is done.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

        static Type typeOf(string name)
        {
            if (!_types.ContainsKey(name))
            {
                foreach (var t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(typeof(Object).IsAssignableFrom))
                {
                    _types.TryAdd(t.Name, t);
                }
            }
            return _types[name];
        }

        static GameObject node(JsonElement json, Transform parent, bool isRect, List<(Component, JsonElement)> fills)
        {
            isRect |= json.TryGetProperty("Canvas", out _);
            var go = new GameObject(json.TryGetProperty("name", out var name) ? name.GetString() : "", true, isRect);
            go.transform.SetParent(parent, false);
            foreach (var p in json.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name": break;
                    case "active": go._active = p.Value.GetBoolean(); break;
                    case "layer": go.layer = p.Value.GetInt32(); break;
                    case "pos": go.transform._pos = vec(p.Value); break;
                    case "euler": go.transform._rot = Quaternion.Euler(vec(p.Value)); break;
                    case "scale": go.transform._scale = vec(p.Value); break;
                    case "children":
                        foreach (var child in p.Value.EnumerateArray()) node(child, go.transform, isRect, fills);
                        break;
                    default:
                        fills.Add((go.attach((Component)Activator.CreateInstance(typeOf(p.Name), true)), p.Value));
                        break;
                }
            }
            return go;
        }

        static Vector3 vec(JsonElement json) =>
            new Vector3(json[0].GetSingle(), json[1].GetSingle(), json[2].GetSingle());

        static void fill(object target, JsonElement json, GameObject root)
        {
            var fields = Engine.serialized(target.GetType()).ToList();
            foreach (var p in json.EnumerateObject().Where(p => p.Name != "$type"))
            {
                var f = fields.First(x => x.Name == p.Name);
                f.SetValue(target, parse(p.Value, f.FieldType, root));
            }
        }

        static object parse(JsonElement json, Type type, GameObject root)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
            if (type == typeof(Vector3)) return vec(json);
            if (typeof(Object).IsAssignableFrom(type))
            {
                var path = json.GetString();
                var obj = path == "#" ? root : path.StartsWith("#") ? root.transform.Find(path.Substring(1)).gameObject : Load(path);
                return obj is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : obj;
            }
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(x => parse(x, type.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, arr, items.Length);
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in json.EnumerateArray()) list.Add(parse(x, type.GetGenericArguments()[0], root));
                return list;
            }
            var value = Activator.CreateInstance(type, true);
            fill(value, json, root);
            return value;
        }
    }
}
