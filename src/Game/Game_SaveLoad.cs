/*
 * Persists player progress and settings in PlayerPrefs: the stage to resume, the chosen candle,
 * the ad and audio switches, gold and unlocked candles.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Saved data on PlayerPrefs, each keyed by its property's name; bools as 0/1.
    /// </summary>
    public static class Game_SaveLoad
    {
        public static int sStayLevelIndex
        {
            // A missing key reads as 0; Ui_Title also falls back to 0 when the saved index is past
            // the level data.
            get { return PlayerPrefs.GetInt("sStayLevelIndex"); }
            set { PlayerPrefs.SetInt("sStayLevelIndex", value); }
        }

        public static string sSelectCandle
        {
            get { return PlayerPrefs.GetString("sSelectCandle"); }
            set { PlayerPrefs.SetString("sSelectCandle", value); }
        }

        public static bool sIsShowAd
        {
            // Unlike the audio switches, a missing key reads as false, so ads stay off until this
            // is set.
            get { return PlayerPrefs.GetInt("sIsShowAd") == 1; }
            set { PlayerPrefs.SetInt("sIsShowAd", value ? 1 : 0); }
        }

        public static bool sGameBgm
        {
            // Defaults to 1, so music is on before the player ever sets it.
            get { return PlayerPrefs.GetInt("sGameBgm", 1) == 1; }
            set { PlayerPrefs.SetInt("sGameBgm", value ? 1 : 0); }
        }

        public static bool sGameSound
        {
            get { return PlayerPrefs.GetInt("sGameSound", 1) == 1; }
            set { PlayerPrefs.SetInt("sGameSound", value ? 1 : 0); }
        }

        public static int sGold
        {
            get { return PlayerPrefs.GetInt("sGold"); }
            set { PlayerPrefs.SetInt("sGold", value); }
        }

        /// <summary>
        /// Writes a separate key per candle, "candle_" followed by the id.
        /// </summary>
        public static void unlockCandle(string id)
        {
            PlayerPrefs.SetInt("candle_" + id, 1);
        }
    }
}
