// Stand-in for the Unity components and services the game calls (camera, UI, lights, audio, physics, saved prefs, log):
// plain data, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioLowPassFilter : Behaviour { }

    public class Collider : Component { }

    /// <summary>A box kept axis-aligned in world space, whatever its rotation.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var go in Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    var t = box.transform;
                    var c = t.position + t.rotation * Vector3.Scale(t.lossyScale, box.center);
                    // The half extents stay on the world axes, so the transform's rotation moves
                    // only the box's center here, whereas a Unity BoxCollider turns with its
                    // transform.
                    var half = Vector3.Scale(t.lossyScale, box.size) / 2;
                    float near = 0, far = maxDistance;
                    float[] o = { origin.x - c.x, origin.y - c.y, origin.z - c.z }, d = { dir.x, dir.y, dir.z }, h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
                    for (int i = 0; i < 3 && near <= far; i++)
                    {
                        if (Math.Abs(d[i]) < 1e-6f)
                        {
                            if (Math.Abs(o[i]) > h[i]) near = far + 1;
                            continue;
                        }
                        float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                    // A ray that starts inside a box hits it here at distance 0, whereas Unity's
                    // raycasts do not detect colliders that contain the ray's origin; the hits
                    // also come back in scene-object order.
                    if (near <= far) hits.Add(new RaycastHit { point = origin + dir * near, distance = near, collider = box });
                }
            }
            return hits.ToArray();
        }
    }

    /// <summary>Saved values in one JSON file outside the project (set path to use another).</summary>
    public static class PlayerPrefs
    {
        static string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cake-game", "prefs.json");
        static Dictionary<string, string> _data;

        public static string path
        {
            get => _path;
            set { _path = value; _data = null; }
        }

        static Dictionary<string, string> data => _data ??= File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();

        public static bool HasKey(string key) => data.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            data[key] = value;
            // Every set writes the whole file at once here, whereas Unity's PlayerPrefs keeps
            // changes in memory until Save is called or the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            data.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonSerializer.Serialize(data));
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class LayoutGroup : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    /// <summary>Its persistent call sends a method name to a target object, like SendMessage.</summary>
    [Serializable]
    public class UnityEvent
    {
        [SerializeField]
        GameObject _target;
        [SerializeField]
        string _method;

        /// <summary>
        /// An event with no target throws here, whereas Unity's UnityEvent with no listeners does
        /// nothing and calls every listener, including those added at runtime with AddListener.
        /// </summary>
        public void Invoke() => _target.SendMessage(_method);
    }
}
