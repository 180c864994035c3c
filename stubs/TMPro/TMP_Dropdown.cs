// TextMesh Pro stand-in: a dropdown with its options; setting value to another option notifies
// onValueChanged, and clearing the options sets the value back to 0 without notifying, as in
// TextMesh Pro.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value {
            get { return _value; }
            set {
                int clamped = options.Count == 0 ? 0 : System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (clamped != _value) {
                    _value = clamped;
                    onValueChanged.Invoke(_value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) {
                this.options.Add(new OptionData(option));
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
        }
    }
}
