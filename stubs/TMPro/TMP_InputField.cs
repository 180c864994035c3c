// TextMesh Pro stand-in: an input field. The host or a test types text and submits it; the text
// is shown by its text component (made blank on a placeholder, as a scene file would hold one).
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        TMP_Text _textComponent;
        string _text = "";

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public bool wasCanceled { get; internal set; }

        public TMP_Text textComponent {
            get {
                if (_textComponent == null && gameObject != null) {
                    _textComponent = transform.Find("Text")?.GetComponent<TMP_Text>();
                }
                return _textComponent;
            }
            set { _textComponent = value; }
        }

        public string text {
            get { return _text; }
            set {
                _text = value ?? "";
                if (textComponent != null) {
                    textComponent.text = _text;
                }
            }
        }

        /// <summary>What a player's typing and Enter do: the text is set, then submitted.</summary>
        internal void TypeAndSubmit(string typed)
        {
            wasCanceled = false;
            text = typed;
            onSubmit.Invoke(text);
        }
    }
}
