/*
 * Hosts the global root object that is kept across scene loads: Obj loads and instantiates the
 * "Glb" resource on first use, startCo runs coroutines on its Glb component, glbInst keeps one
 * child instance per prefab, and Glb<T> caches a component found under that root or registered by
 * its owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonCode
{
    /// <summary>
    /// Global root: the "Glb" prefab's instance, its coroutines and one live instance per prefab under it.
    /// </summary>
    public class Glb : MonoBehaviour
    {
        static GameObject _obj;
        static Dictionary<GameObject, GameObject> _insts = new Dictionary<GameObject, GameObject>();

        public static GameObject Obj
        {
            get
            {
                if (_obj == null)
                {
                    _obj = Instantiate(Resources.Load<GameObject>("Glb"));
                    DontDestroyOnLoad(_obj);
                }
                return _obj;
            }
        }

        public static Coroutine startCo(IEnumerator co)
        {
            return Obj.GetComponent<Glb>().StartCoroutine(co);
        }

        public static GameObject glbInst(GameObject prefab)
        {
            GameObject obj;
            // A missing entry, or an instance that has since been destroyed, makes a new child
            // under the root; otherwise the same instance is returned.
            if (!_insts.TryGetValue(prefab, out obj) || obj == null)
            {
                obj = Instantiate(prefab, Obj.transform);
                _insts[prefab] = obj;
            }
            return obj;
        }
    }

    public static class Glb<T> where T : Component
    {
        static T _inst;

        public static T Inst
        {
            get
            {
                if (_inst == null)
                {
                    // Searches the root's children, inactive ones included, only while nothing is
                    // cached; the scene classes' Awake sets the value directly instead.
                    _inst = Glb.Obj.GetComponentInChildren<T>(true);
                }
                return _inst;
            }
            set { _inst = value; }
        }

        public static bool hasInst
        {
            // Reads the cache only, without the lookup that Inst performs.
            get { return _inst != null; }
        }
    }
}
