/*
 * The base class for the test classes gives each test fresh shared state and short helpers over
 * Program's start, wait, click and find. Because the engine, the prefs and the ad counters are
 * static, the assembly attribute turns off parallel test runs. The helpers build on each other:
 * loseAtStageTwo is start, the start button, clear(3) and then lose. log swaps the console writer
 * so a test can read what the game prints.
 */
using System;
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the host does, on an empty save, and plays it with frames and clicks.</summary>
public abstract class Play
{
    protected Play()
    {
        // xUnit builds a new instance for each test, so this constructor runs first in every test
        // and clears what the last test left in the engine.
        Engine.reset();
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "cake-game-tests", "prefs.json");
        // All tests share one prefs file in the temp folder, and deleting everything in it gives
        // each test an empty save.
        PlayerPrefs.DeleteAll();
        // The ad counters are static, so without this they would carry over from one test to the
        // next.
        UnityAndroid._rtAdInterLock = UnityAndroid._rtAdContinueCd = UnityAndroid._rtAdContinueNum = 0;
    }

    protected static void start(string level = null)
    {
        Program.start(level);
        // Two seconds of game time let startup finish, since the preloading screen is gone after
        // one second, before the test acts.
        Program.wait(2);
    }

    protected static void wait(float seconds) => Program.wait(seconds);
    protected static void click(string name) => Assert.True(Program.click(name), name + " is not shown");
    protected static GameObject find(string name) => Program.find(name);
    /// <summary>
    /// hud("level") reads the Text at Ui_Misc/level/label.
    /// </summary>
    protected static string hud(string part) => find("Ui_Misc").transform.Find(part + "/label").GetComponent<Text>().text;
    protected static int shown(string frame)
    {
        var t = find(frame).transform;
        // Only children whose own active flag is set are counted; the flags of their parents are
        // not looked at.
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
    }
    protected static AudioSource bgm => CommonCode.Glb.Obj.transform.Find("SndMgr/bgm").GetComponent<AudioSource>();

    /// <summary>Taps 0.5 s apart (45 degrees of spin or more), then waits for the stage's end.</summary>
    protected static void clear(int taps)
    {
        for (int i = 0; i < taps; i++)
        {
            click("Ui_Battle");
            wait(0.5f);
        }
        wait(3);
    }

    /// <summary>A second candle right beside the first.</summary>
    protected static void lose()
    {
        click("Ui_Battle");
        wait(0.05f);
        click("Ui_Battle");
        wait(3);
    }

    protected static void loseAtStageTwo()
    {
        start();
        click("btnStart");
        // Three taps clear 1-1, so the loss comes at 1-2, which is index 1, as the ad continue
        // test checks.
        clear(3);
        lose();
    }

    protected static string log(Action act)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            act();
        }
        finally
        {
            // The original writer is put back in finally, so an action that throws does not leave
            // the console captured for later tests.
            Console.SetOut(old);
        }
        return text.ToString();
    }
}
