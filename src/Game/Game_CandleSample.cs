/*
 * Lets other code put out a candle's flame and set its light's brightness, through two references
 * set in the inspector.
 */
using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>A candle with a flame and a light.</summary>
    public class Game_CandleSample : MonoBehaviour
    {
        [SerializeField]
        GameObject _flame;
        [SerializeField]
        Light _light;

        /// <summary>
        /// Acts on the flame object only; the light keeps its intensity until setBright is called.
        /// </summary>
        public void dead()
        {
            _flame.to(false);
        }

        public void setBright(float v)
        {
            _light.intensity = v;
        }
    }
}
