/*
 * Base class for the component that SceneManager looks up on each scene it loads. Subclasses take
 * their inputs in ReceiveSceneParameters. The close callback stored here runs when the component
 * is destroyed, which is how SceneManager learns that the scene has closed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Wellador
{
    public abstract class SceneComponent : MonoBehaviour
    {
        UnityAction _toCallOnClosed;

        public void SetToCallOnClosed(UnityAction toCallOnClosed)
        {
            _toCallOnClosed = toCallOnClosed;
        }

        public abstract void ReceiveSceneParameters(SceneParameters sceneParameters);

        /// <summary>
        /// Returns default(T) when the parameter is absent, logging an error for a required one and
        /// a plain message for an optional one.
        /// </summary>
        public T GetSceneParameter<T>(string parameterName, SceneParameters sceneParameters, bool isOptional=false) {
            T toReturn = default(T);
            sceneParameters.GetParameterValue<T>(parameterName)
            .Match(
                (returned) => {
                    toReturn = returned;
                },
                () => {
                    if (!isOptional) {
                        Debug.LogError(parameterName + " not found or specified!");
                    } else {
                        Debug.Log(parameterName + " not found or specified.");
                    }
                }
            );
            return toReturn;
        }

        /// <summary>
        /// Subclasses that override this must call base.OnDestroy, or the close callback, and the
        /// scene queue it drives, never run.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_toCallOnClosed != null) {
                _toCallOnClosed.Invoke();
            }
        }
    }
}
