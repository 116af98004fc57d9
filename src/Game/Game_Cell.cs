/*
 * A base component whose onMsg ignores every message unless a subclass overrides it.
 */
using UnityEngine;

namespace Game
{
    public class Game_Cell : MonoBehaviour
    {
        public virtual void onMsg(params object[] data)
        {
        }
    }
}
