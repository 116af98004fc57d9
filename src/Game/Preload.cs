/*
 * Loads the Preload prefab once from Resources, keeps its instance across scene loads, then warms
 * each serialized skeleton data asset one frame at a time. The static init coroutine guards on a
 * flag and hands off to the instance coroutine, which reports progress scaled into the from–to
 * range.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

using CommonCode;

namespace Game
{
  public class Preload : MonoBehaviour
  {
    static bool _isLoaded = false;
    [SerializeField]
    SkeletonDataAsset[] _skdArray;
    [SerializeField]
    Object[] _baseResArray = new Object[] { };
    
    /// <summary>
    /// Preload.prefabのload&実体化、以後Preloadの各初期化関連ロード
    /// </summary>
    /// <param name="uiLoading"></param>
    /// <returns></returns>
    public static IEnumerator init(Ui_Generic uiLoading, float from = 0, float to = 1)
    {
      if (!_isLoaded)
      {
        if (uiLoading != null) uiLoading.onMsg("msgProgress", 0f);
        
        ResourceRequest req = Resources.LoadAsync<Preload>("Preload");
        yield return req;
        Preload instance = GameObject.Instantiate(req.asset as Preload);
        GameObject.DontDestroyOnLoad(instance.gameObject);

        // Set before coLoad runs, so any later init call just waits one frame, even mid-load.
        _isLoaded = true;

        yield return instance.coLoad(uiLoading, from, to);
      }
      else
      {
        yield return null;
      }
    }

    IEnumerator coLoad(Ui_Generic uiLoading, float from, float to)
    {
      int total = _skdArray.Length;
      int loaded = 0;
      // Progress maps onto from..to; with 4 assets, 0 and 1, it reports 0.25, 0.5, 0.75, 1. An
      // empty array skips the loop, so no division by zero.
      float dis = to - from;

      // ロードして再生する分は反映されないので外で呼ぶことになるかと思う
      foreach(SkeletonDataAsset skd in _skdArray)
      {
        skd.GetSkeletonData(false);
        // Waiting a frame per asset spreads the parsing cost across frames.
        yield return null;
        ++loaded;
        if (uiLoading != null) uiLoading.onMsg("msgProgress", from + loaded / (float)total * dis);
        System.GC.Collect();
      }
    }
  }
}
