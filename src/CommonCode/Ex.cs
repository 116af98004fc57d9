/*
 * Shared helpers for the CommonCode side: logging, delayed calls run as coroutines on the global
 * Glb object, a process-wide set of named locks, indexing into object arrays with a fallback,
 * rotation of vectors about world axes, and a DOTween move-and-rotate to another transform's pose.
 * The lock set is static, so a key set by one caller, such as the "click" lock held while a
 * rewarded ad plays, is seen by every other caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CommonCode
{
    public static class Ex
    {
        static HashSet<string> _locks = new HashSet<string>();

        public static void log(this object msg)
        {
            Debug.Log(msg);
        }

        /// <summary>
        /// Runs call after time seconds of scaled game time; the coroutine lives on the Glb object,
        /// which is kept across scene loads.
        /// </summary>
        public static Coroutine delayCall(float time, Action call)
        {
            return Glb.startCo(coDelay(time, call));
        }

        static IEnumerator coDelay(float time, Action call)
        {
            yield return new WaitForSeconds(time);
            call();
        }

        public static bool isLocked(string key)
        {
            return _locks.Contains(key);
        }

        public static void setLock(string key, bool isLock)
        {
            if (isLock) _locks.Add(key);
            else _locks.Remove(key);
        }

        /// <summary>
        /// An index at or past the end, or an element that is not a T (null included), yields def:
        /// getVal&lt;int&gt;(new object[] { 3, "x" }, 1, 7) gives 7.
        /// </summary>
        public static T getVal<T>(this object[] arr, int index, T def = default(T))
        {
            return index < arr.Length && arr[index] is T val ? val : def;
        }

        public static bool isNotNull(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Turns v about the world Y axis by angle degrees; (1, 0, 0) at 90 gives (0, 0, -1).
        /// </summary>
        public static Vector3 rotateY(this Vector3 v, float angle)
        {
            return Quaternion.Euler(0, angle, 0) * v;
        }

        public static Vector3 rotateZ(this Vector3 v, float angle)
        {
            return Quaternion.Euler(0, 0, angle) * v;
        }

        /// <summary>
        /// Moves and rotates to the target's world pose; time <= 0 snaps.
        /// </summary>
        public static void transTo(this Transform trans, Transform target, float time, Action onEnd = null, Ease ease = Ease.Linear)
        {
            if (time <= 0)
            {
                trans.position = target.position;
                trans.rotation = target.rotation;
                if (onEnd != null) onEnd();
                return;
            }
            // onEnd follows the move tween only; the rotation tween runs alongside it with the
            // same time and ease.
            trans.DOMove(target.position, time).SetEase(ease).OnComplete(() =>
            {
                if (onEnd != null) onEnd();
            });
            trans.DORotate(target.eulerAngles, time).SetEase(ease);
        }
    }
}
