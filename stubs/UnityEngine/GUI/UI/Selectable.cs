// Stand-in for Unity's UnityEngine.UI.Selectable and Button: a button whose onClick listeners run when it is pressed (onClick.Invoke()).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
