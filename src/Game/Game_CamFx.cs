using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>Camera effects: one child per eCamFxType, named after it.</summary>
    public class Game_CamFx : MonoBehaviour
    {
        public static Game_CamFx Inst { get { return Glb<Game_CamFx>.Inst; } }

        public void show(eCamFxType type, bool isShow)
        {
            transform.Find(type.ToString()).gameObject.to(isShow);
        }
    }
}
