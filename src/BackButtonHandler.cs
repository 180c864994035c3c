/*
 * Each frame, releasing the Escape key invokes the event assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackButtonHandler : MonoBehaviour
{
    public UnityEvent toCallOnBack;

    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)){
            if (toCallOnBack != null) {
                toCallOnBack.Invoke();
            }
        }
    }
}
