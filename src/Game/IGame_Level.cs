/*
 * The members a stage class provides: NormalLevel implements them, and BossLevel changes only its
 * spin speed.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    /// <summary>The rules of one stage, driven by Game_Level.</summary>
    public interface IGame_Level
    {
        Data_Level rLevelData { get; }
        void init(Data_Level data, GameObject cake);
        void start();
        eLevelStatus isEnd();
        IEnumerator coEnd();
        void continuePlay();
        /// <summary>
        /// In NormalLevel, isSmall picks a shorter fall.
        /// </summary>
        void endCandlesFall(bool isSmall = false);
        void onTouchDown(bool isDown);
    }
}
