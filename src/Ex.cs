using UnityEngine;

/// <summary>
/// Global helpers; Main, Ui_Battle and Ui_Lose resolve Ex to this class.
/// </summary>
public static class Ex
{
    public static int toBit(eLayer layer)
    {
        return 1 << (int)layer;
    }

    public static T rand<T>(T[] arr)
    {
        return arr[Random.Range(0, arr.Length)];
    }

    public static bool isNull(string s)
    {
        return string.IsNullOrEmpty(s);
    }

    public static void play(this AudioClip clip, float volume = 1)
    {
        SndMgr.Inst.playSnd(clip, volume);
    }

    public static Coroutine delayCall(float time, System.Action call)
    {
        return CommonCode.Ex.delayCall(time, call);
    }
}
