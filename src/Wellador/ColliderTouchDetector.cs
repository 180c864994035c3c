/*
 * Turns touch presses and releases reported by an InputManager into raycasts from the main camera
 * through the first touch's screen position, and raises onPressedCollider or onReleasedCollider
 * with the Transform of the hit collider. Setup must pass in the InputManager before Unity calls
 * Start, which subscribes the two handlers; OnDestroy removes them again. Releases also log
 * whether the last touch lasted longer than half a second.
 */
using Wellador;
using System;
using UnityEngine;
using SimpleJSON;

namespace Wellador
{
    public class ColliderTouchDetector : MonoBehaviour
    {
        #region Delegates
        public event Action<Transform> onPressedCollider;
        public event Action<Transform> onReleasedCollider;
        #endregion

        #region Attributes
        private InputManager _inputManager;
        #endregion

        #region Setup
        /// <summary>
        /// Setups the InputManager to this ColliderTouchDetector.
        /// </summary>
        /// <param name="inputManager"></param>
        public void Setup(InputManager inputManager)
        {
            _inputManager = inputManager;
        }
        #endregion

        #region Monobehaviour Implementation
        /// <summary>
        /// Dereferences _inputManager, so Setup has to have run before Unity calls Start.
        /// </summary>
        protected void Start()
        {
            _inputManager.onFirstTouchPressed += OnFirstTouchPressed;
            _inputManager.onRemainingTouchReleased += OnRemainingTouchReleased;
        }
        #endregion

        #region Methods
        private void OnFirstTouchPressed()
        {
            Debug.Log("Touch detected");

            Camera camera         = Camera.main;
            RaycastHit hit        = new RaycastHit();
            // Uses the first entry of Input.touches; when the ray misses every 3D collider, no
            // event is raised.
            Ray ray               = camera.ScreenPointToRay(Input.touches[0].position);

            if (Physics.Raycast(ray, out hit)) {
                Transform hitTransform = hit.transform;
                Debug.Log("Has hit!" + hitTransform.gameObject.name);

                // The event is null while nothing has subscribed, so it is only invoked when at
                // least one handler is attached.
                if (onPressedCollider != null) {
                    onPressedCollider(hitTransform);
                }
            }
        }

        private void OnRemainingTouchReleased()
        {
            Debug.Log("Release detected");

            Camera camera         = Camera.main;
            RaycastHit hit        = new RaycastHit();
            Ray ray               = camera.ScreenPointToRay(Input.touches[0].position);

            if (Physics.Raycast(ray, out hit)) {
                Transform hitTransform = hit.transform;
                Debug.Log("Has hit!" + hitTransform.gameObject.name);

                if (onReleasedCollider != null) {
                    onReleasedCollider(hitTransform);
                }

                // The drag check only logs, and it runs only when the ray hits: a 0.8 second touch
                // logs a drag, while exactly 0.5 seconds does not.
                Debug.Log("Duration of last touch: " + _inputManager.durationOfLastTouch);
                if (_inputManager.durationOfLastTouch > 0.5f) {
                    Debug.Log("That was a drag.");
                } else {
                    Debug.Log("That was NOT a drag.");
                }
            }
        }
        #endregion

        #region Cleanup
        private void OnDestroy()
        {
            // Skips unsubscribing when the component is destroyed before Setup was called.
            if (_inputManager != null) {
                _inputManager.onFirstTouchPressed -= OnFirstTouchPressed;
                _inputManager.onRemainingTouchReleased -= OnRemainingTouchReleased;
            }
        }
        #endregion
    }
}
