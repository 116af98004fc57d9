/*
 * Lose screen. Start chooses the buttons from the ad availability checks and either runs a candle
 * sequence or shows the title and buttons at once. The sequence spawns seven copies of the
 * selected candle at the lose scene's points. It then kills and dims them one per second from the
 * last index down and reveals restart at _showBtnOnTimeLeft. Last, it shows the title, plus the
 * gold button when allowed, and scales the candles away. The button handlers run rewarded ads or
 * return to the battle scene, and OnDestroy kills the tweens, destroys the candles and restores
 * sound and the level-show lock.
 */
using UnityEngine;
using CommonCode;
using DG.Tweening;


namespace Game
{
    public class Ui_Lose : Ui_Generic
    {
        [SerializeField]
        RectTransform _titleFrame;

        [SerializeField]
        GameObject _btnAdContinue;

        [SerializeField]
        GameObject _btnAdGold;

        [SerializeField]
        GameObject _btnRestart;
        [Header("------")]

        // The candle index at which restart should be shown.
        [SerializeField]
        int _showBtnOnTimeLeft = 5;

        Data_Level _failLevel;

        /// <summary>
        /// Runs from Awake, before init and Start, so every button and the title start hidden and
        /// Start reveals only what its branch needs.
        /// </summary>
        protected override void onInit()
        {
            _titleFrame.gameObject.to(false);
            _btnAdContinue.to(false);
            _btnRestart.to(false);
            _btnAdGold.to(false);
        }

        /// <summary>
        /// Seven slots, matched by index to the scene points candle_0 to candle_6 and to
        /// _colorTweenList. The loops use this array's length for both arrays.
        /// </summary>
        Game_CandleSample[] _objLoseList = new Game_CandleSample[7];

        public override void init(params object[] data)
        {
            // Stores the failed level passed as the first argument.
            _failLevel = data.getVal<Data_Level>(0);
        }

        System.Collections.IEnumerator coContinue_Gold(bool withGold = true)
        {
            // The continue button stays visible during the candle animation and is hidden again at
            // the end of the sequence.
            _btnAdContinue.to(true);
            _titleFrame.gameObject.to(false);
            yield return null;
            // load objs.
            Game_Scene_Lose scene = Glb<Game_Scene_Lose>.Inst;
            Transform candleRoot = scene.getScenePos("candleRoot");
            string candleId = Game_SaveLoad.sSelectCandle;
            // Loads the prefab named by the saved candle id from Resources, and all seven copies
            // are made from it.
            GameObject candlePfb = Resources.Load("prefab/objs/" + candleId) as GameObject;
            
            for(int a = 0; a < _objLoseList.Length; a++)
            {
                Transform posTrans = scene.getScenePos("candle_" + a);
                GameObject instObj = GameObject.Instantiate(candlePfb, posTrans.position, Quaternion.identity);
                instObj.transform.localScale = Vector3.one;
                // Sets the spawn position to the point's world position.
                instObj.transform.position = posTrans.position;
                // Gives each copy a random rotation around Y.
                instObj.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);	
                _objLoseList[a] = instObj.GetComponent<Game_CandleSample>();
            }

            // animate 
            WaitForSeconds wait = new WaitForSeconds(1);
            yield return wait;
            // Counts down from 6. Each step calls dead, tweens brightness from 1 to 0 over 1 s and
            // waits 1 s, except after index 0. With _showBtnOnTimeLeft at 5, restart appears on
            // the second step, about 2 s after spawning. A value outside 0 to 6 never shows
            // restart in this path.
            for(int a = _objLoseList.Length - 1; a > -1; a--)
            {
                _objLoseList[a].dead();
                // Copies the loop variable so each closure reads its own index and not the final
                // value.
                int id = a;
                _colorTweenList[a] = DOTween.To(()=>
                {
                    return 1f;
                },(val)=>{
                    _objLoseList[id].setBright(val);
                }, 0f, 1f);

                if (_showBtnOnTimeLeft == a)
                {
                    _btnRestart.to(true);
                }

                if(a > 0) yield return wait;
            }

            yield return new WaitForSeconds(1);
            _btnAdContinue.to(false);
            // The gold button appears only when Start passed true, that is when both continue and
            // gold ads were available.
            if(withGold) _btnAdGold.to(true);
            _titleFrame.gameObject.to(true);

            Ex.play(Vals.Inst._snd._snd_game_fail.loaded);
            
            SndMgr.Inst.changeBgm(null, false, true);

            // clear 
            for(int a = _objLoseList.Length - 1; a > -1; a--)
            {
                float delay = 0.1f * a;
                // Candle a scales away after 0.1 * a s, so candle 0 goes first and candle 6 last,
                // 0.6 s after it.
                int id = a;
                CommonCode.Ex.delayCall(delay, ()=>
                {
                    // Skips a candle that no longer exists when the delayed call fires, for
                    // example after OnDestroy has destroyed it.
                    if(_objLoseList[id] == null) return;
                    _objLoseList[id].transform.DOScale(0, 0.3f).SetEase(Ease.InCubic);
                });
            }
        }

        System.Collections.IEnumerator coAd()
        {
            yield return null;
        }

        /// <summary>
        /// Brightness tweens, one per candle, kept so that OnDestroy can kill them.
        /// </summary>
        Tweener[] _colorTweenList = new Tweener[7];

        void Start()
        {
            SndMgr.Inst.setFilterEnbale(true);
            Ui_Misc.Inst.show(true, true);

            // Both ad types: candle sequence with the gold button. Continue only: sequence without
            // it. Gold only: title, gold and restart at once. Neither: title and restart.
            if(UnityAndroid.Inst.canAdContinue() && UnityAndroid.Inst.canAdGold())
            {
                StartCoroutine(coContinue_Gold(true));
            }else if(UnityAndroid.Inst.canAdContinue())
            {
                StartCoroutine(coContinue_Gold(false));
            }
            else if(UnityAndroid.Inst.canAdGold())
            {
                _titleFrame.gameObject.to(true);
                _btnAdGold.to(true);
                _btnRestart.to(true);
                Ex.play(Vals.Inst._snd._snd_game_fail.loaded);
                SndMgr.Inst.changeBgm(null, false, true);
            }
            else
            {
                _titleFrame.gameObject.to(true);
                _btnRestart.to(true);
                Ex.play(Vals.Inst._snd._snd_game_fail.loaded);
                SndMgr.Inst.changeBgm(null, false, true);
            }

            Game_CamFx.Inst.show(eCamFxType.mist, true); // 开启特效
            // Shows an interstitial when allowed; otherwise it increments the static
            // _rtAdInterLock counter.
            if(UnityAndroid.Inst.canAdInter())
            {
                UnityAndroid.Inst.showAdInter();
            }else
            {
                UnityAndroid._rtAdInterLock++;
            }
        }

        /// <summary>
        /// The candles were instantiated without a parent, so they are destroyed here explicitly.
        /// SndMgr and Ui_Misc are called only when Glb reports an instance.
        /// </summary>
        void OnDestroy()
        {
            foreach(Tweener tween in _colorTweenList)
            {
                if(tween != null) tween.Kill();
            }

            foreach(Game_CandleSample scr in _objLoseList)
            {
                if(scr != null) scr.gameObject.safeDestory();
            }

            if(Glb<SndMgr>.hasInst)
            {
                SndMgr.Inst.setFilterEnbale(false);
                SndMgr.Inst.changeBgm(string.Empty, true, false);
            }

            if(Glb<Ui_Misc>.hasInst) Ui_Misc.Inst.setLevelShowLock(false);
        }

        public void ui_btnAdContinue()
        {
            // Ignored while Ex.isLocked("click") reports true.
            if(CommonCode.Ex.isLocked("click")) return;
            if(UnityAndroid.Inst.hasAdReward())
            {
                // Cooldown and count are changed before the ad is shown, so they change whatever
                // the ad's outcome.
                UnityAndroid._rtAdContinueCd = 3;
                UnityAndroid._rtAdContinueNum--;
                // The first callback destroys this screen, hides the lose scene, shows battle,
                // sets the stay index to the lose level's index and continues play. The second
                // callback only hides the continue button.
                UnityAndroid.Inst.showAdReward(()=>
                    {
                        // clear screen.
                        // destroy self, hide lose scene, show battle scene.
                        this.gameObject.safeDestory();
                        Glb<Game_Scene_Lose>.Inst.gameObject.to(false);
                        Glb<Game_Scene_Battle>.Inst.show();
                        Game_SaveLoad.sStayLevelIndex = Game_Level.rLoseLevelIndex;
                        Game_Level.continuePlay();
                        Game_CamFx.Inst.show(eCamFxType.mist, false);
                    }, 
                    () =>
                    {
                        // Unity's destroyed-object comparison makes a late callback do nothing
                        // once this screen is gone.
                        if (this == null || gameObject == null)
                        {
                            return;
                        }

                        _btnAdContinue.to(false);
                    });
            }
        }

        public void ui_btnAdGold()
        {
            if(UnityAndroid.Inst.hasAdReward())
            {
                // Sets the same continue cooldown as the continue button, but leaves the continue
                // count alone.
                UnityAndroid._rtAdContinueCd = 3;
                UnityAndroid.Inst.showAdReward(()=>
                {
                    // Starts a reward effect of 50 cherries from _adCherryObj at brightness 1.5,
                    // then hides the gold button.
                    Ui_Misc.Inst.StartIE(new getCherryData
                                                            {cherry = 50, 
                                                            startObj = _adCherryObj,
                                                            bright = 1.5f
                                                            });
                    _btnAdGold.to(false);
                    }, 
                    () =>
                    {
                        if (this == null || gameObject == null)
                        {
                            return;
                        }

                        _btnAdGold.to(false);
                    }
                );
            }
        }

        [SerializeField]
        GameObject _adCherryObj;

        public void ui_btnRestart()
        {
            this.gameObject.safeDestory(); // destroy self.

            // Reads the stay level before reloading objects and the scene, then changes to that
            // level.
            int toIndex = Game_SaveLoad.sStayLevelIndex;
            Glb<Game_Scene_Lose>.Inst.gameObject.to(false);
            Glb<Game_Scene_Battle>.Inst.show();

            Game_Level.loadObjsAndScene();
            Game_Level.change(toIndex, false); 
            Game_CamFx.Inst.show(eCamFxType.mist, false);
        }
    }
}
