// Stand-in for Unity's Transform and RectTransform: a plain node tree with local and world poses.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 _pos, _scale = Vector3.one;
        internal Quaternion _rot = Quaternion.identity;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get => _pos; set => _pos = value; }
        public Quaternion localRotation { get => _rot; set => _rot = value; }
        public Vector3 localScale { get => _scale; set => _scale = value; }
        public Vector3 localEulerAngles { get => _rot.eulerAngles; set => _rot = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _scale : Vector3.Scale(_parent.lossyScale, _scale);

        public Vector3 position
        {
            get => _parent == null ? _pos : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, _pos);
            set
            {
                if (_parent == null) { _pos = value; return; }
                Vector3 s = _parent.lossyScale, p = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                _pos = new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent == null ? _rot : _parent.rotation * _rot;
            set => _rot = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Transform parent { get => _parent; set => SetParent(value, true); }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>
    /// This stub has no anchors, pivot, size or rect, all of which Unity's RectTransform adds on
    /// top of Transform.
    /// </summary>
    public class RectTransform : Transform { }
}
