using UnityEngine;

namespace Game
{
    /// <summary>A cake collider part, pointing to its cake's root.</summary>
    public class Game_ObjCakePart : MonoBehaviour
    {
        [SerializeField]
        GameObject _rootObj;

        public GameObject rRootObj { get { return _rootObj; } }
    }
}
