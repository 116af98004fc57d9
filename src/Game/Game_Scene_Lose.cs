/*
 * Registers the lose scene as Glb<Game_Scene_Lose>.Inst when it wakes.
 */
using CommonCode;

namespace Game
{
    public class Game_Scene_Lose : Game_Scene
    {
        void Awake()
        {
            Glb<Game_Scene_Lose>.Inst = this;
        }
    }
}
