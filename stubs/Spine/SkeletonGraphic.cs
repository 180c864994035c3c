// Stands for Spine's SkeletonGraphic (Spine runtime for Unity, namespace Spine.Unity), the UI
// Graphic that draws a Spine skeleton.
// Plain stand-in: a UnityEngine.UI.Graphic (color, gameObject, transform come from there) with an
// AnimationState that keeps what is set on it. It draws and animates nothing.

namespace Spine.Unity
{
    /// <summary>
    /// A UI Graphic showing a Spine skeleton; only its AnimationState is kept.
    /// </summary>
    public class SkeletonGraphic : UnityEngine.UI.Graphic
    {
        private AnimationState _animationState;

        /// <summary>
        /// The skeleton data the graphic shows.
        /// </summary>
        public SkeletonDataAsset skeletonDataAsset;

        /// <summary>
        /// Sets the graphic up from skeletonDataAsset; overwrite starts its animation afresh.
        /// </summary>
        public void Initialize(bool overwrite)
        {
            if (overwrite)
            {
                _animationState = null;
            }
        }

        /// <summary>
        /// The skeleton's animation tracks, made on first use.
        /// </summary>
        public AnimationState AnimationState
        {
            get
            {
                if (_animationState == null)
                {
                    _animationState = new AnimationState();
                }

                return _animationState;
            }
        }
    }
}
