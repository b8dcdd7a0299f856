// Stand-in for Unity's UnityEngine.UI.InputField: text is real state, and setting it to a new value fires onValueChanged, as in Unity; onEndEdit is fired by whoever ends the editing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string textValue = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get { return textValue; }
            set
            {
                string newText = value ?? string.Empty;
                if (textValue == newText)
                    return;
                textValue = newText;
                onValueChanged.Invoke(textValue);
            }
        }
    }
}
