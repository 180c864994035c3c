// Stands for Spine's AnimationState (Spine runtime, namespace Spine).
// Plain stand-in: SetAnimation keeps the animation set on each track and plays nothing.

using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// The animation tracks of one skeleton. Nothing is animated.
    /// </summary>
    public class AnimationState
    {
        private readonly Dictionary<int, string> _animationNames = new Dictionary<int, string>();
        private readonly Dictionary<int, bool> _loops = new Dictionary<int, bool>();

        /// <summary>
        /// Keeps animationName and loop as the animation of trackIndex, replacing what was there.
        /// </summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            _animationNames[trackIndex] = animationName;
            _loops[trackIndex] = loop;
        }
    }
}
