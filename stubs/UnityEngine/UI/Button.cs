// Unity stand-in: UnityEngine.UI.Button. A click (from the host or a test) invokes onClick when
// the button is interactable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable { get; set; } = true;

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
