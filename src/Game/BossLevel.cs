using UnityEngine;

namespace Game
{
    /// <summary>A NormalLevel whose spin turns its direction every 2 s.</summary>
    public class BossLevel : NormalLevel
    {
        float _startTime = Time.time;

        protected override float rSpeed { get { return Mathf.Repeat(Time.time - _startTime, 4) < 2 ? base.rSpeed : -base.rSpeed; } }
    }
}
