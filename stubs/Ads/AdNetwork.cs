// Stands in for the ad network's SDK: a rewarded ad is always ready and ends as watched; the others only show.
using System;
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        public static bool isRewardReady()
        {
            return true;
        }

        public static void showReward(Action<bool> onEnd)
        {
            Debug.Log("ad: rewarded");
            onEnd(true);
        }

        public static void showInter()
        {
            Debug.Log("ad: interstitial");
        }

        public static void showSelf(bool isShow)
        {
            Debug.Log(isShow ? "ad: self show" : "ad: self hide");
        }
    }
}
