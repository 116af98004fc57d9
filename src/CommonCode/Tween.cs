/*
 * A scale punch for any object: replay stops running tweens on the transform, jumps to 1.2 times
 * size and shrinks back to 1 over 0.2 s.
 */
using DG.Tweening;
using UnityEngine;

namespace CommonCode
{
    public class Tween : MonoBehaviour
    {
        /// <summary>
        /// A short scale punch.
        /// </summary>
        public void replay()
        {
            transform.DOKill();
            transform.localScale = Vector3.one * 1.2f;
            transform.DOScale(1f, 0.2f);
        }
    }
}
