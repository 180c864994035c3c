using UnityEngine;

namespace Lean.Touch
{
	// This script moves the camera while keeping its local height at zero
	public class LeanCameraHorizontal : LeanCameraMove
	{
		// How quickly the movement reaches the target value
		[Tooltip("How quickly the zoom reaches the target value")]
		public float Dampening = 10.0f;

		// This stores the remaining movement delta
		private Vector3 remainingDelta;

        /// <summary>
        /// Records the position before the base move, so the base class's change can be added to
        /// the pending delta and released gradually.
        /// </summary>
        protected override void LateUpdate()
        {
            var oldPosition = transform.localPosition;

            base.LateUpdate();

            remainingDelta += transform.localPosition - oldPosition;

            // Dampen remainingDelta
            var factor = LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);
            // Each frame only part of the pending delta is applied, which smooths out the
            // movement.
            var newRemainingDelta = Vector3.Lerp(remainingDelta, Vector3.zero, factor);

            // Shift this transform by the change in delta
            var position = oldPosition + remainingDelta - newRemainingDelta;

            // Local height is forced to zero whatever the base movement did.
            transform.localPosition = new Vector3(position.x, 0f, position.z);

            // Update remainingDelta with the dampened value
            remainingDelta = newRemainingDelta;
        }
	}
}
