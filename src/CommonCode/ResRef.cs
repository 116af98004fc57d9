using UnityEngine;

namespace CommonCode
{
    /// <summary>
    /// A Resources path set in assets, loaded on first use.
    /// </summary>
    [System.Serializable]
    public class ResRef<T> where T : Object
    {
        [SerializeField]
        string _path;

        T _loaded;

        public T loaded
        {
            get
            {
                if (_loaded == null) _loaded = Resources.Load<T>(_path);
                return _loaded;
            }
        }

        public string rResName
        {
            get { return string.IsNullOrEmpty(_path) ? string.Empty : _path.Substring(_path.LastIndexOf('/') + 1); }
        }
    }
}
