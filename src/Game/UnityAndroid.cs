/*
 * Gates and shows ads through AdNetwork using public static counters: a continue needs the
 * cooldown at or below zero, continues left and a ready rewarded ad; an interstitial needs ads
 * switched on in the save and the lock counter at the configured threshold.
 */
using System;
using Ads;
using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The ads, through the ad network's SDK.
    /// </summary>
    public class UnityAndroid : MonoBehaviour
    {
        public static int _rtAdInterLock, _rtAdContinueCd, _rtAdContinueNum;

        public static UnityAndroid Inst
        {
            get { return Glb<UnityAndroid>.Inst; }
        }

        public bool canAdContinue()
        {
            return _rtAdContinueCd <= 0 && _rtAdContinueNum > 0 && hasAdReward();
        }

        public bool canAdGold()
        {
            return _rtAdContinueCd <= 0 && hasAdReward();
        }

        public bool canAdInter()
        {
            return Game_SaveLoad.sIsShowAd && _rtAdInterLock >= Config_Dalvetor.Inst._adInterLockNum;
        }

        public bool hasAdReward()
        {
            return AdNetwork.isRewardReady();
        }

        /// <summary>
        /// Holds the "click" lock while the ad plays.
        /// </summary>
        public void showAdReward(Action onDone, Action onFail)
        {
            // Taps checked against this lock are blocked until the ad's callback releases it,
            // whether or not the ad was watched.
            CommonCode.Ex.setLock("click", true);
            AdNetwork.showReward(isWatched =>
            {
                CommonCode.Ex.setLock("click", false);
                if (isWatched) onDone();
                else onFail();
            });
        }

        public void showAdInter()
        {
            // Restarts the count toward the next interstitial.
            _rtAdInterLock = 0;
            AdNetwork.showInter();
        }

        public void showAdSelf(bool isShow)
        {
            AdNetwork.showSelf(isShow);
        }
    }
}
