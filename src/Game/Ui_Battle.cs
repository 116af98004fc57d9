/*
 * Battle HUD that draws hit points as a row of heart images and forwards touches to the current
 * level. Hearts and their shadows are cloned from hidden prototypes into growing pools. An init
 * message sizes the pools and shows shadows for the starting HP. Later HP changes only toggle
 * hearts, so shadows keep marking the starting amount.
 */
using CommonCode;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
  public class Ui_Battle : Ui_Generic, IPointerDownHandler
  {
    [SerializeField]
    RectTransform _hpFrame;
    [SerializeField]
    Image _hpImgProto;
    [SerializeField]
    RectTransform _shadowFrame;
    [SerializeField]
    Image _shadowProto;
    
    System.Collections.Generic.List<Image> _hpImgList = new System.Collections.Generic.List<Image>(8);
    System.Collections.Generic.List<Image> _shadowImgList = new System.Collections.Generic.List<Image>(8);
    
    #region _Ui_Generic
    /// <summary>
    /// Registers this as the global instance and hides the prototypes so only clones appear.
    /// </summary>
    protected override void onInit()
    {
      Glb<Ui_Battle>.Inst = this;

      _hpImgProto.gameObject.to(false);
      _shadowProto.gameObject.to(false);
    }

    void OnEnable()
    {
      Ui_Misc.Inst.show(true, true, true);
    }

    /// <summary>
    /// Pools grow only when isInit is true; a non-init call never adds images.
    /// </summary>
    void showHp(int hp, bool isInit=false)
    {
      // ハート増幅
      if (isInit && hp > _hpImgList.Count)
      {
        int genCount = hp - _hpImgList.Count;
        for(int i=0; i<genCount; ++i)
        {
          Image img = GameObject.Instantiate<Image>(_hpImgProto);
          img.rectTransform.SetParent(_hpFrame);
          img.rectTransform.localPosition = Vector3.zero;
          img.rectTransform.localScale = Vector3.one;
          _hpImgList.Add(img);
        }
      }

      // Hides every pooled heart, then shows the first hp, so hp 3 of 5 shows indices 0 to 2.
      foreach (Image img in _hpImgList) img.gameObject.to(false);
      
      for(int i=0; i < hp; ++i)
      {
        _hpImgList[i].gameObject.to(true);
      }

      // 影の設定
      if(isInit)
      {
        // Enables the layout just long enough to place the hearts once. It is then disabled so
        // hearts hidden later leave gaps instead of shifting the rest.
        LayoutGroup layout = _hpFrame.GetComponent<LayoutGroup>();
        layout.enabled = true;
        Ex.delayCall(0.01f, ()=> {
          layout.enabled = false;
        });
      }
      // Shadows change only on init, so they keep showing the starting HP after damage.
      if (isInit)
      {
        if (hp > _shadowImgList.Count)
        {
          int genCount = hp - _shadowImgList.Count;
          for (int i = 0; i < genCount; ++i)
          {
            Image img = GameObject.Instantiate<Image>(_shadowProto);
            img.rectTransform.SetParent(_shadowFrame);
            img.rectTransform.localPosition = Vector3.zero;
            img.rectTransform.localScale = Vector3.one;
            _shadowImgList.Add(img);
          }
        }

        foreach (Image img in _shadowImgList) img.gameObject.to(false);

        for (int i = 0; i < hp; ++i)
        {
          _shadowImgList[i].gameObject.to(true);
        }
      }
    }

    public override void onMsg(params object[] rawData)
    {
      // The first argument picks the message and the second is the HP. When the HP is missing it
      // defaults to -1, which shows no hearts.
      string msg = rawData.getVal<string>(0, string.Empty);
      switch (msg)
      {
        case "ui_level_init":
          int hp = rawData.getVal<int>(1, -1);
          showHp(hp, true);
          break;
        case "ui_level_onHpChange":
          int hpChanged = rawData.getVal<int>(1, -1);
          showHp(hpChanged);
          break;
      }
    }
    #endregion

    #region _IPointerDownHandler
    public void OnPointerDown(PointerEventData eventData)
    {
      // Any press on this UI is passed to the current level as a touch-down.
      Game_Level.rCurLevel.onTouchDown(true);
    }
    #endregion

    /// <summary>
    /// Only logs for now.
    /// </summary>
    public void ui_btnPause()
    {
      "btn pause".log();
    }
  }
}
