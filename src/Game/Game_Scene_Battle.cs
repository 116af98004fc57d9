/*
 * Registers the battle scene as Glb<Game_Scene_Battle>.Inst on Awake, where
 * NormalLevel.continuePlay finds it.
 */
using CommonCode;

namespace Game
{
    public class Game_Scene_Battle : Game_Scene
    {
        void Awake()
        {
            Glb<Game_Scene_Battle>.Inst = this;
        }
    }
}
