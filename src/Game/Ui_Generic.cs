/*
 * Base class for UI canvases. Awake binds the canvas to the main camera at plane distance 1,
 * caches the RectTransform and then calls onInit for subclasses. init receives caller data, and
 * ui_destroy removes the whole object.
 */
using UnityEngine;
using CommonCode;

namespace Game
{
    public class Ui_Generic : Game_Cell
    {
        RectTransform _rectTrans;
        protected void Awake()
        {            
            Canvas cvs = GetComponent<Canvas>();
            cvs.worldCamera = Camera.main;
            cvs.planeDistance = 1;

            _rectTrans = transform as RectTransform;
            onInit();
        }

        protected virtual void onInit()
        { }

        public virtual void init(params object[] data)
        { }

        public RectTransform rRectTrans
        {
            get { return _rectTrans; }
        }

        public virtual void ui_destroy()
        {
            Destroy(gameObject);
        }
    }
}
