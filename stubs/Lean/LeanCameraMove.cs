// Lean Touch replacement, written from its caller LeanCameraHorizontal: LeanCameraMove moves the
// camera by the screen delta of the fingers that drag. Physics and a real screen are absent, so it
// reads the touches that Input reports and moves its transform by their movement, in world units.
using UnityEngine;

namespace Lean.Touch
{
    public class LeanCameraMove : MonoBehaviour
    {
        Vector2 _lastPosition;
        bool _dragging;

        protected virtual void LateUpdate()
        {
            if (Input.touchCount == 0) {
                _dragging = false;
                return;
            }
            UnityEngine.Touch touch = Input.GetTouch(0);
            if (_dragging && touch.phase != TouchPhase.Began) {
                Vector2 delta = touch.position - _lastPosition;
                transform.localPosition = transform.localPosition - new Vector3(delta.x, delta.y, 0f);
            }
            _lastPosition = touch.position;
            _dragging = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }
    }
}
