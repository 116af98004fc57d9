/*
 * Startup object that sets save defaults, picks the level to resume, preloads resources, then
 * builds the battle scene and title UI. Awake shows the preloading UI and may override the saved
 * level with a test level, then init applies defaults and starts the preload coroutine. When that
 * finishes, the object destroys itself.
 */
using UnityEngine;

using Game;
using CommonCode;
using System.Security.Cryptography;
using System.Collections;

public class Main : MonoBehaviour
{
  [SerializeField]
  Game.Data_Level _testLevel;
  [SerializeField]
  GameObject _uiPreloading;

  const float _whScale = 0.75f;

  void Awake()
  {
    if (_uiPreloading != null)
    {
      _uiPreloading.to(true);
    }

    Debug.Log("app start");
    GameObject root = Glb.Obj;
    Application.targetFrameRate = 60;
    // With a test level assigned, its index replaces the saved level index.
    if (_testLevel != null)
    {
      int levelIndex = Vals.Inst.getLevelIndex(_testLevel);
      Game_SaveLoad.sStayLevelIndex = levelIndex;
    }

    init();
  }

  void init()
  {
    // 不正解消しのため暫定保存
    if(Ex.isNull(Game_SaveLoad.sSelectCandle))
    {
      string[] bookTypeArray = Vals.Inst.getCandleBookTypes();

      Game_SaveLoad.sSelectCandle = Vals.Inst.getCandles(bookTypeArray[0])[0]._candle.rResName;
      Game_SaveLoad.unlockCandle(Vals.Inst.getCandles(bookTypeArray[0])[0]._candle.rResName);
    }

    // The ad flag defaults to true only when it has never been stored.
    if (!PlayerPrefs.HasKey("sIsShowAd")) Game_SaveLoad.sIsShowAd = true;
    SndMgr.Inst.BgmMute = !Game_SaveLoad.sGameBgm;
    SndMgr.Inst.SndMute = !Game_SaveLoad.sGameSound;

    RenderSettings.fog = true;
    // Without a test level, a valid saved index is moved back to its level's start index.
    if (_testLevel == null)
    {
      int levelIndex = Game_SaveLoad.sStayLevelIndex;
      Data_Level level = Vals.Inst.getLevelData(levelIndex);
      if (level != null)
      {
        int levelStartIndex = Vals.Inst.getLevelStartIndex(levelIndex);
        Game_SaveLoad.sStayLevelIndex = levelStartIndex;
      }
    }

    StartCoroutine(coPreload());
  }

  IEnumerator coPreload()
  {
    // Passing null skips progress reporting, since there is no loading UI to update.
    yield return Preload.init(null);
    _uiPreloading.safeDestory();

    Glb.glbInst(Vals.Inst._sceneBattle.loaded).GetComponent<Game_Scene>().enterCam(1f, null, null);
    Glb.glbInst(Vals.Inst._ui._uiTitle.loaded);

    Game_Level.loadObjsAndScene();

    // After setup, this startup object is no longer needed and is removed.
    Destroy(gameObject);
    yield break;
  }
}
