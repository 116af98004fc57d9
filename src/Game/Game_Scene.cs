/*
 * A scene root component: named points are looked up among its direct children, and enterCam moves
 * the main camera to "_pos_startCam" while blending the light to the scene's tag.
 */
using System;
using CommonCode;
using UnityEngine;

namespace Game
{
    /// <summary>A scene root: its named points (direct children), the camera's start pose and its light tag.</summary>
    public class Game_Scene : MonoBehaviour
    {
        [SerializeField]
        string _tagLight;

        public string rTagLight { get { return _tagLight; } }
        public Transform rTrans { get { return transform; } }

        public Transform getScenePos(string name)
        {
            return transform.Find(name);
        }

        public void enterCam(float time, Action onStart, Action onEnd)
        {
            // onStart fires before the move begins; onEnd fires when the camera arrives, or at
            // once when time <= 0.
            onStart?.Invoke();
            Camera.main.transform.transTo(getScenePos("_pos_startCam"), time, onEnd);
            Game_Env.Inst.changeLight(_tagLight, time);
        }

        public void show()
        {
            gameObject.to(true);
        }

        public void hide()
        {
            gameObject.to(false);
        }
    }
}
