// Stand-in for Unity's UnityEngine.UI.ScrollRect and Scrollbar: the scroll view holds its vertical position (1 = top, 0 = bottom) and fires onValueChanged when it moves.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private float vertical = 1f;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set
            {
                if (vertical == value)
                    return;
                vertical = value;
                onValueChanged.Invoke(new Vector2(0f, vertical));
            }
        }
    }

    public class Scrollbar : Selectable
    {
    }
}
