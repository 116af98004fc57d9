/*
 * Parameters for a cherry reward effect: amount, source object and brightness.
 */
using UnityEngine;

namespace Game
{
    public class getCherryData
    {
        public int cherry;
        public GameObject startObj;
        public float bright;
    }

}
