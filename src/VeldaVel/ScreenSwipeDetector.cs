using System;
using UnityEngine;

namespace VeldaVel
{
    /// <summary>
    /// Reports horizontal swipes over the whole screen, made with the first touch or, when no
    /// touch is down, with the left mouse button. A swipe must travel at least
    /// minSwipeDistance pixels, and further sideways than up or down.
    /// </summary>
    public class ScreenSwipeDetector : MonoBehaviour
    {
        #region Delegates
        /// <summary>
        /// direction is 1 for a swipe to the right and -1 for a swipe to the left.
        /// </summary>
        public delegate void SwipedDelegate(int direction);
        public event SwipedDelegate onSwipedHorizontally;
        #endregion

        #region Attributes
        private const float minSwipeDistance = 100f;

        private Vector2 _startPosition;
        private bool _isSwiping;
        #endregion

        #region Monobehaviour Implementation
        private void Update()
        {
            // Unity also reports a touch as the mouse, so the mouse is read only while no touch
            // is down; otherwise one swipe would be reported twice.
            if (Input.touchCount > 0)
            {
                Vector2 touchPosition = Input.GetTouch(0).position;
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    OnPressed(touchPosition);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    OnReleased(touchPosition);
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                OnPressed(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnReleased(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
        }
        #endregion

        #region Methods
        private void OnPressed(Vector2 position)
        {
            _startPosition = position;
            _isSwiping = true;
        }

        private void OnReleased(Vector2 position)
        {
            // A release with no press seen by this component, for example one that began before
            // the scene loaded, is ignored.
            if (!_isSwiping)
            {
                return;
            }
            _isSwiping = false;

            float horizontalDistance = position.x - _startPosition.x;
            float verticalDistance = position.y - _startPosition.y;
            if (Math.Abs(horizontalDistance) < minSwipeDistance || Math.Abs(horizontalDistance) <= Math.Abs(verticalDistance))
            {
                return;
            }

            if (onSwipedHorizontally != null)
            {
                onSwipedHorizontally(horizontalDistance > 0 ? 1 : -1);
            }
        }
        #endregion
    }
}
