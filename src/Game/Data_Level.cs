/*
 * Level data assets: each stage holds its level and stage numbers, which level class runs it, the
 * placed blocks, the cake and candle prefabs, the count of candles needed to win and the spin
 * speed.
 */
using System;
using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// One stage of a level: the assets "prefab/level/L-S".
    /// </summary>
    public class Data_Level : ScriptableObject
    {
        [SerializeField]
        int _level, _stage;

        public eLevel_Type _levelType;
        public Data_Level_Block[] _block;
        public ResRef<GameObject> _cakePfb, _candlePfb;
        public int _hp;
        public float _rotSpeed;

        public int rLevel
        {
            get { return _level; }
        }

        public int rStage
        {
            get { return _stage; }
        }
    }

    [Serializable]
    public class Data_Level_Block
    {
        public eBlock_Type _blockType;
        public float _disToCenter;
        public float _angle;
    }
}
