/*
 * A single Resources asset gathering sounds, UI and scene prefabs, tuning curves, awards, the
 * ordered stage list and candle books; the level helpers treat consecutive stages with the same
 * rLevel as one level.
 */
using System;
using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's values: the "Vals" asset.
    /// </summary>
    public class Vals : ScriptableObject
    {
        public Vals_Snd _snd;
        public Vals_Ui _ui;
        public Vals_Game _game;
        public ResRef<GameObject> _sceneBattle, _sceneLose, _candleSampleDefault, _cherryDefault;
        public Vals_Award[] _levelAward;
        public Vals_Award _finalAward;

        [SerializeField]
        Data_Level[] _levels;

        [SerializeField]
        Vals_CandleBook[] _candleBook;

        public static Vals Inst
        {
            get { return Resources.Load<Vals>("Vals"); }
        }

        public Data_Level getLevelData(int index)
        {
            // Out-of-range indexes, negative ones included, give null rather than throwing.
            return index >= 0 && index < _levels.Length ? _levels[index] : null;
        }

        public int getLevelIndex(Data_Level level)
        {
            // Returns -1 when the asset is not in the list.
            return Array.IndexOf(_levels, level);
        }

        /// <summary>
        /// The index of the first stage of that level.
        /// </summary>
        public int getLevelStartIndex(int index)
        {
            while (index > 0 && _levels[index - 1].rLevel == _levels[index].rLevel) index--;
            // With stage levels [1, 1, 2, 2, 2], index 4 walks back to 2; index must lie within
            // the list, since the loop reads _levels[index].
            return index;
        }

        /// <summary>
        /// True when index is the last stage of its level.
        /// </summary>
        public bool isEndLevel(int index)
        {
            Data_Level cur = getLevelData(index), next = getLevelData(index + 1);
            // With stage levels [1, 1, 2, 2, 2], index 1 is an end because the next stage is level
            // 2, and index 4 is an end because nothing follows.
            return cur != null && (next == null || next.rLevel != cur.rLevel);
        }

        /// <summary>
        /// True when index is past the last level (asked after the increment).
        /// </summary>
        public bool isFinalLevel(int index)
        {
            // With five stages, index 5 is final.
            return index >= _levels.Length;
        }

        public string[] getCandleBookTypes()
        {
            // Types come back in the asset's book order.
            return Array.ConvertAll(_candleBook, book => book._type);
        }

        public Vals_Candle[] getCandles(string type)
        {
            // A type with no book makes Array.Find return null, so reading _candles throws
            // NullReferenceException.
            return Array.Find(_candleBook, book => book._type == type)._candles;
        }
    }

    [Serializable]
    public class Vals_Snd
    {
        public ResRef<AudioClip> _snd_game_fail, _snd_ui_button_pressed, _snd_game_win, _snd_boss_zoom_in,
            _snd_switch_cake, _snd_boom_cake_normal, _snd_gift_open, _snd_get_cherry;
    }

    [Serializable]
    public class Vals_Ui
    {
        public ResRef<GameObject> _uiTitle, _uiBattle, _uiWin, _uiWin_Final, _uiLose, _uiLose_SoonRestart;
    }

    [Serializable]
    public class Vals_Game
    {
        public AnimationCurve _levelEndCamCurve, _levelAwardMoveCurve, _loseCamCurve;
        public int _soonRestartBelowStage;
    }

    [Serializable]
    public class Vals_Award
    {
        public ResRef<GameObject> _cherryPile;
        public int _award;
    }

    [Serializable]
    public class Vals_CandleBook
    {
        public string _type;
        public Vals_Candle[] _candles;
    }

    [Serializable]
    public class Vals_Candle
    {
        public ResRef<GameObject> _candle;
    }
}
