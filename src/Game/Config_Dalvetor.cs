/*
 * Ad tuning numbers in an asset that Inst loads from Resources by name on each access.
 */
using UnityEngine;

namespace Game
{
    public class Config_Dalvetor : ScriptableObject
    {
        public int _adContinueNum;
        public int _adInterLockNum;

        public static Config_Dalvetor Inst
        {
            get { return Resources.Load<Config_Dalvetor>("Config_Dalvetor"); }
        }
    }
}
