// Stand-in for Unity's UnityEngine.GUIContent: the text, image and tooltip a control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        public GUIContent(string text)
        {
            this.text = text;
            tooltip = string.Empty;
        }
    }
}
