// Stand-in for the Spine runtime's skeleton asset: loads nothing, keeps one empty skeleton data per asset.
using UnityEngine;

namespace Spine
{
    public class SkeletonData { }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData _data;

        public SkeletonData GetSkeletonData(bool quiet) => _data ??= new SkeletonData();
    }
}
