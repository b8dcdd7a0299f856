/*
 * Renders one on-screen label as nine UI Text components: eight background copies and one
 * foreground copy of the same string. SetText is the only entry point; it expects text that is
 * already unescaped and rebuilds every component's rich-text markup on each call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalraDor
{
    public class LabelBehaviour : MonoBehaviour
    {
        public Text BackgroundTop;
        public Text BackgroundTopRight;
        public Text BackgroundRight;
        public Text BackgroundBottomRight;
        public Text BackgroundBottom;
        public Text BackgroundBottomLeft;
        public Text BackgroundLeft;
        public Text BackgroundTopLeft;
        public Text Foreground;

        private void Start() {}

        public void SetText(string unescapedText, Color32 colour, int fontSize)
        {
            // Background copies get only a size tag, so they keep the colour set on their own Text
            // components; only the foreground text carries the colour.
            var backgroundText = TextUtil.SizeStartTag(fontSize) + unescapedText + "</size>";
            BackgroundTop.text = backgroundText;
            BackgroundTopRight.text = backgroundText;
            BackgroundRight.text = backgroundText;
            BackgroundBottomRight.text = backgroundText;
            BackgroundBottom.text = backgroundText;
            BackgroundBottomLeft.text = backgroundText;
            BackgroundLeft.text = backgroundText;
            BackgroundTopLeft.text = backgroundText;

            Foreground.text = TextUtil.ColourAndSizeStartTags(colour, fontSize) + unescapedText + "</size></color>";
        }
    }
}
