using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>Award screen: open draws the award (when there is an open button), get takes it.</summary>
    public class Ui_Win : Ui_Generic
    {
        [SerializeField]
        GameObject _btnOpen, _btnGet;

        protected override void onInit()
        {
            if (_btnOpen == null) return;
            _btnOpen.to(true);
            _btnGet.to(false);
        }

        public void ui_btnOpen()
        {
            Game_Level.endRandAward();
            _btnOpen.to(false);
            _btnGet.to(true);
        }

        public void ui_btnGet()
        {
            Game_Level.endGetAward();
            ui_destroy();
        }
    }
}
