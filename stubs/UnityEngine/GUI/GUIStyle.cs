// Stand-in for Unity's UnityEngine.GUIStyle and RectOffset: a named style with simple text metrics (a character is fontSize*0.55 wide, a line fontSize*1.3 high; rich-text tags are not counted).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public class GUIStyle
    {
        internal const int DefaultFontSize = 14;
        private static readonly Regex RichTextTag = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = VisibleText(content).Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            float width = longest * CharWidth;
            float height = lines.Length * LineHeight;
            if (content != null && content.image != null)
            {
                width += content.image.width;
                height = Math.Max(height, content.image.height);
            }
            width += padding.horizontal;
            height += padding.vertical;
            if (fixedWidth > 0f)
                width = fixedWidth;
            if (fixedHeight > 0f)
                height = fixedHeight;
            return new Vector2(width, height);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
                return fixedHeight;
            string text = VisibleText(content);
            int lines;
            if (wordWrap)
            {
                float available = width - padding.horizontal;
                if (content != null && content.image != null)
                    available -= content.image.width;
                lines = WrappedLineCount(text, Math.Max(1, (int)Math.Floor(available / CharWidth)));
            }
            else
            {
                lines = text.Split('\n').Length;
            }
            float height = lines * LineHeight;
            if (content != null && content.image != null)
                height = Math.Max(height, content.image.height);
            return height + padding.vertical;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            string text = VisibleText(content);
            int longestLine = 0;
            int longestWord = 0;
            foreach (string line in text.Split('\n'))
            {
                longestLine = Math.Max(longestLine, line.Length);
                foreach (string word in line.Split(' '))
                    longestWord = Math.Max(longestWord, word.Length);
            }
            float image = content != null && content.image != null ? content.image.width : 0f;
            maxWidth = longestLine * CharWidth + image + padding.horizontal;
            minWidth = wordWrap ? longestWord * CharWidth + image + padding.horizontal : maxWidth;
            if (fixedWidth > 0f)
            {
                minWidth = fixedWidth;
                maxWidth = fixedWidth;
            }
        }

        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
            // Nothing is drawn: the call is only recorded on Repaint, and isHover and isActive are
            // ignored. Unity renders the style's background and content for the given state.
            GUI.Record("Style", position, content != null ? content.text : null, this, on, hasKeyboardFocus);
        }

        private float CharWidth { get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 0.55f; } }
        private float LineHeight { get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 1.3f; } }

        internal static string VisibleText(string text)
        {
            // Tags are removed whatever the style. In Unity they are treated as markup only when
            // the style's richText is on, and otherwise they show as text.
            return string.IsNullOrEmpty(text) ? string.Empty : RichTextTag.Replace(text, string.Empty);
        }

        private static string VisibleText(GUIContent content)
        {
            return content == null ? string.Empty : VisibleText(content.text);
        }

        private static int WrappedLineCount(string text, int maxChars)
        {
            int lines = 0;
            foreach (string paragraph in text.Split('\n'))
            {
                int lineLength = 0;
                bool lineStarted = false;
                foreach (string word in paragraph.Split(' '))
                {
                    int length = word.Length;
                    if (lineStarted && lineLength + 1 + length <= maxChars)
                    {
                        lineLength += 1 + length;
                        continue;
                    }
                    if (lineStarted)
                        lines++;
                    while (length > maxChars)
                    {
                        lines++;
                        length -= maxChars;
                    }
                    lineLength = length;
                    lineStarted = true;
                }
                lines++;
            }
            return lines;
        }
    }
}
