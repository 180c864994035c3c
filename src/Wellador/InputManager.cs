/*
 * Tracks one gesture across all touches. The first finger down starts it, and the frame in which
 * every touch has ended finishes it. The start time and position are captured on press; duration
 * and straight-line distance are computed on release before the event fires. Mouse input is not
 * read.
 */
using System;
using UnityEngine;

namespace Wellador {
	public class InputManager : MonoBehaviour {
		private Vector2 _positionStartedTouch;
		private float _distanceOfLastTouch;
		private float _timeStartedTouch;
		private float _durationOfLastTouch;
		private bool _isTouchDown;

		public float durationOfLastTouch {
			get {
				return _durationOfLastTouch;
			}
		}

		public float distanceOfLastTouch {
			get {
				return _distanceOfLastTouch;
			}
		}
		
		//on first press of a touch - not on mouse down etc
		public event Action onFirstTouchPressed;
		public event Action onRemainingTouchReleased;

		private void Update() {
			for (int i = 0; i < Input.touchCount; i++) {
				if (Input.GetTouch(i).phase == TouchPhase.Began) {
					OnPressed(Input.GetTouch(i).position);
				}
				else if (Input.GetTouch(i).phase == TouchPhase.Ended && Array.TrueForAll(Input.touches, touch => touch.phase == TouchPhase.Ended)) {
					OnReleased(Input.GetTouch(i).position);
				}
			}
		}

		private void OnPressed(Vector2 touchPosition) {
			if (!_isTouchDown) {
				_isTouchDown = true;
				_timeStartedTouch = Time.realtimeSinceStartup;
				_positionStartedTouch = touchPosition;
				if (this.onFirstTouchPressed != null) {
					this.onFirstTouchPressed();
				}
			}
		}

		private void OnReleased(Vector2 releasePosition) {
			if (_isTouchDown) {
				_isTouchDown = false;
				_durationOfLastTouch = Time.realtimeSinceStartup - _timeStartedTouch;
				// For example, a press at (100, 200) at 1.0 s and a release at (130, 240) at 1.5 s
				// give 0.5 s and 50 pixels.
				_distanceOfLastTouch = Vector2.Distance(releasePosition, _positionStartedTouch);

				if (this.onRemainingTouchReleased != null) {
					this.onRemainingTouchReleased();
				}
			}
		}
	}
}
