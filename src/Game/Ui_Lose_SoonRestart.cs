/*
 * Simpler lose screen with restart as its only action. Start shows the misc UI, plays the fail
 * sound, turns on the mist effect, shows an interstitial or bumps its lock counter, and shows the
 * self ad. OnDestroy restores the background music, hides the self ad and clears the level-show
 * lock. Restart follows the same steps as in Ui_Lose.
 */
using UnityEngine;
using CommonCode;


namespace Game
{
    public class Ui_Lose_SoonRestart : Ui_Generic
    {
        Data_Level _failLevel;

        protected override void onInit()
        {
            
        }

        public override void init(params object[] data)
        {
            _failLevel = data.getVal<Data_Level>(0);
        }

        void Start()
        {
            Ui_Misc.Inst.show(true, true);
            Ex.play(Vals.Inst._snd._snd_game_fail.loaded);
            Game_CamFx.Inst.show(eCamFxType.mist, true); // 开启特效
            SndMgr.Inst.changeBgm(null, false, true);
            if(UnityAndroid.Inst.canAdInter())
            {
                UnityAndroid.Inst.showAdInter();
            }else
            {
                UnityAndroid._rtAdInterLock++;
            }

            // Paired with showAdSelf(false) in OnDestroy.
            UnityAndroid.Inst.showAdSelf(true);
        }

        void OnDestroy()
        {
            if(Glb<SndMgr>.hasInst)
            {
                SndMgr.Inst.changeBgm(string.Empty, true, false);
            }

            if(Glb<UnityAndroid>.hasInst)
            {
                UnityAndroid.Inst.showAdSelf(false);
            }
            
            if(Glb<Ui_Misc>.hasInst) Ui_Misc.Inst.setLevelShowLock(false);
        }

        public void ui_btnRestart()
        {
            this.gameObject.safeDestory(); // destroy self.

            int toIndex = Game_SaveLoad.sStayLevelIndex;
            Glb<Game_Scene_Lose>.Inst.gameObject.to(false);
            Glb<Game_Scene_Battle>.Inst.show();

            Game_Level.loadObjsAndScene();
            Game_Level.change(toIndex, false); 
            Game_CamFx.Inst.show(eCamFxType.mist, false);
        }
    }
}
