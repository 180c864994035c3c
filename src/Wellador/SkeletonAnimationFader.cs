using System;
using Spine.Unity;
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// Fades the alpha of the Spine SkeletonGraphic on the same object, one step each frame.
    /// </summary>
    [RequireComponent(typeof(SkeletonGraphic))]
    public class SkeletonAnimationFader : MonoBehaviour
    {
        #region Attributes
        private SkeletonGraphic _skeletonGraphic;
        private float _fromAlpha;
        private float _toAlpha;
        private float _duration;
        private float _elapsedTime;
        private bool _isFading;
        #endregion

        #region Methods
        /// <summary>
        /// Sets the alpha to from at once, then moves it evenly to to over the given seconds. A
        /// new call replaces a fade still running.
        /// </summary>
        public void FadeTo(float from, float to, float seconds)
        {
            _skeletonGraphic = GetComponent<SkeletonGraphic>();
            _fromAlpha = from;
            _toAlpha = to;
            _duration = seconds;
            _elapsedTime = 0f;
            _isFading = true;

            SetAlpha(from);
        }

        private void SetAlpha(float alpha)
        {
            Color color = _skeletonGraphic.color;
            color.a = alpha;
            _skeletonGraphic.color = color;
        }
        #endregion

        #region Monobehaviour Implementation
        private void Update()
        {
            if (!_isFading)
            {
                return;
            }

            _elapsedTime += Time.deltaTime;
            float progress = 1f;
            if (_duration > 0f)
            {
                progress = Math.Min(_elapsedTime / _duration, 1f);
            }

            SetAlpha(_fromAlpha + (_toAlpha - _fromAlpha) * progress);
            if (progress >= 1f)
            {
                _isFading = false;
            }
        }
        #endregion
    }
}
