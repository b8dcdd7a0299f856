// Stand-in for Unity's UnityEngine.UI.Text: a UI label holding its text and font.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string textValue = string.Empty;

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        public Font font { get; set; }
    }
}
