/*
 * Runs the shared HUD: show toggles the gold and level groups, refresh rewrites their labels from
 * saved data, hints stay up for 1.5 s, and StartIE flies a cherry from a world object to the gold
 * icon and pays it out on arrival. A lock, set by NormalLevel.coEnd, freezes the level label while
 * a stage ends.
 */
using CommonCode;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>Global HUD: gold and level labels, win title, award roots, stage hints, cherries flying to the gold icon.</summary>
    public class Ui_Misc : Ui_Generic
    {
        [SerializeField]
        GameObject _goldRoot, _levelRoot, _bossHint, _rewardHint;
        [SerializeField]
        Text _goldLabel, _levelLabel, _winTitle, _levelAwardMsg;
        [SerializeField]
        AnimationCurve _winTitleCurve;
        [SerializeField]
        Transform _levelAwardRoot, _finalAwardRoot, _goldTrans;
        bool _isLevelLock;

        public static Ui_Misc Inst { get { return Glb<Ui_Misc>.Inst; } }
        public Text rWinTitle { get { return _winTitle; } }
        public AnimationCurve rWinTitleCurve { get { return _winTitleCurve; } }
        public Transform rLevelAwardRoot { get { return _levelAwardRoot; } }
        public Transform rFinalAwardRoot { get { return _finalAwardRoot; } }
        public Text rLevelAwardMsg { get { return _levelAwardMsg; } }
        public Transform rGoldTrans { get { return _goldTrans; } }
        public Vector3 rGoldPos { get { return _goldTrans.position; } }

        public void show(bool isShowGold, bool isShowLevel, bool isInstant = false)
        {
            showPart(_goldRoot, isShowGold, isInstant);
            showPart(_levelRoot, isShowLevel, isInstant);
            refresh();
        }

        static void showPart(GameObject part, bool isShow, bool isInstant)
        {
            // The pop-in from zero scale over 0.2 s plays only when a part turns on from hidden
            // and isInstant is false.
            if (isShow && !isInstant && !part.activeSelf)
            {
                part.transform.localScale = Vector3.zero;
                part.transform.DOScale(1, 0.2f);
            }
            part.to(isShow);
        }

        public void refresh()
        {
            _goldLabel.text = Game_SaveLoad.sGold.ToString();
            Data_Level level = Vals.Inst.getLevelData(Game_SaveLoad.sStayLevelIndex);
            // A locked label, or an index past the level data, leaves the old text; level 2, stage
            // 3 shows "2-3".
            if (!_isLevelLock && level != null)
            {
                _levelLabel.text = level.rLevel + "-" + level.rStage;
            }
        }

        public void setLevelShowLock(bool isLock)
        {
            _isLevelLock = isLock;
        }

        public void showBossHint()
        {
            showHint(_bossHint);
        }

        public void showRewardHint()
        {
            showHint(_rewardHint);
        }

        static void showHint(GameObject hint)
        {
            hint.to(true);
            // Each call schedules its own hide, so a second call within 1.5 s is hidden by the
            // first call's timer.
            Ex.delayCall(1.5f, () => hint.to(false));
        }

        public void StartIE(getCherryData data)
        {
            GameObject cherry = Instantiate(Vals.Inst._cherryDefault.loaded, data.startObj.transform.position, Quaternion.identity);
            // The target is the gold icon's position at launch, and the flight takes 0.5 s.
            cherry.transform.DOMove(rGoldPos, 0.5f).OnComplete(() =>
            {
                Destroy(cherry);
                // Gold is paid on arrival, not at launch, and the icon's Tween component punches
                // it.
                Game_SaveLoad.sGold += data.cherry;
                refresh();
                _goldTrans.GetComponent<CommonCode.Tween>().replay();
            });
        }
    }
}
