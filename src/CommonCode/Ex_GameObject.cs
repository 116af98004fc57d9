/*
 * Extension helpers for GameObjects, plus a static table that attaches one arbitrary value to each
 * GameObject: setUserdata overwrites, getUserdata casts back (default when absent), and gc prunes
 * the entries of destroyed objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonCode
{
    public static class Ex_GameObject
    {
        static Dictionary<GameObject, object> _userdata = new Dictionary<GameObject, object>();

        public static void to(this GameObject obj, bool isActive)
        {
            obj.SetActive(isActive);
        }

        public static void safeDestory(this GameObject obj)
        {
            if (obj != null) Object.Destroy(obj);
        }

        public static void setUserdata(this GameObject obj, object data)
        {
            _userdata[obj] = data;
        }

        public static T getUserdata<T>(this GameObject obj)
        {
            object data;
            // A stored value of another type throws InvalidCastException on the cast.
            return _userdata.TryGetValue(obj, out data) ? (T)data : default(T);
        }

        /// <summary>
        /// Drops the userdata of destroyed objects, then collects.
        /// </summary>
        public static void gc()
        {
            foreach (GameObject obj in new List<GameObject>(_userdata.Keys))
            {
                // Unity's == reports destroyed objects as null while the dictionary still finds
                // them by reference, so this removes exactly the dead entries.
                if (obj == null) _userdata.Remove(obj);
            }
            System.GC.Collect();
        }
    }
}
