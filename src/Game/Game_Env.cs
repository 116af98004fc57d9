/*
 * Recolours the scene light and the cake light from presets matched by tag, either at once or
 * blended over time with DOTween.
 */
using System;
using CommonCode;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    /// <summary>Scene and cake lights, coloured by tagged presets.</summary>
    public class Game_Env : MonoBehaviour
    {
        [Serializable]
        public class Data_Light
        {
            public string _tag;
            public Color _color;
        }

        [SerializeField]
        Light _light, _cakeLight;
        [SerializeField]
        Data_Light[] _presets;

        public static Game_Env Inst { get { return Glb<Game_Env>.Inst; } }

        public void changeLight(string tag, float time = -1)
        {
            setColor(_light, tag, time);
        }

        public void changeCakeLight(string cakeId, float time)
        {
            setColor(_cakeLight, cakeId, time);
        }

        void setColor(Light light, string tag, float time)
        {
            foreach (Data_Light preset in _presets)
            {
                // The first preset with a matching tag wins; with no match the light keeps its
                // colour.
                if (preset._tag != tag) continue;
                Color from = light.color;
                // Snaps when time <= 0, as with changeLight's default -1; otherwise blends 0 to 1
                // from the colour read here to the preset's colour over time seconds.
                if (time <= 0) light.color = preset._color;
                else DOTween.To(() => 0f, v => light.color = Color.Lerp(from, preset._color, v), 1, time);
                return;
            }
        }
    }
}
