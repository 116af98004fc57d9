// The start: plays Unity's part for the game, headless. It builds the start scene in code (a camera, the loading
// object and Main wired to it), then reads commands from standard input: wait S, click NAME, look.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>The start scene; levelId (such as "1-2") becomes Main's test level, as set in the inspector.</summary>
    public static void start(string levelId)
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var main = new GameObject("Main");
        main.SetActive(false);
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        var script = main.AddComponent<global::Main>();
        typeof(global::Main).GetField("_uiPreloading", flags).SetValue(script, new GameObject("uiPreloading"));
        if (levelId != null)
        {
            typeof(global::Main).GetField("_testLevel", flags).SetValue(script, Resources.Load<Game.Data_Level>("prefab/level/" + levelId));
        }
        main.SetActive(true);
    }

    /// <summary>Runs frames of 1/60 s for that many seconds of game time.</summary>
    public static void wait(float seconds)
    {
        for (int i = 0; i < Mathf.Max(1, seconds * 60); i++) Engine.tick(1 / 60f);
    }

    public static GameObject find(string name) =>
        Engine.objects.FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"));

    /// <summary>Pointer down, up and click on the object, as the event system sends them.</summary>
    public static bool click(string name)
    {
        var go = find(name);
        if (go == null) return false;
        var data = new PointerEventData();
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        return true;
    }

    static void look(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponent<Text>();
        Console.WriteLine(indent + t.name + (text != null ? ": \"" + text.text + "\"" : ""));
        for (int i = 0; i < t.childCount; i++) look(t.GetChild(i), indent + "  ");
    }

    public static void Main(string[] args)
    {
        start(args.Length > 0 ? args[0] : null);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            switch (words[0])
            {
                case "wait":
                    wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "click":
                    if (!click(words[1])) Console.WriteLine("no active object " + words[1]);
                    break;
                case "look":
                    foreach (var root in Engine.objects.Where(g => g.transform.parent == null).ToArray()) look(root.transform, "");
                    break;
            }
        }
    }
}
