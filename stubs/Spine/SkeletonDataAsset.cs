// Stands for Spine's SkeletonDataAsset (Spine runtime for Unity, namespace Spine.Unity).
// Plain stand-in: an asset that carries only its name. It reads no skeleton data; the Unity
// stand-in loads it as a blank placeholder from a zero-byte .asset file (new SkeletonDataAsset(),
// then sets its name).

using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// A Spine skeleton asset known only by its name.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
    }
}
