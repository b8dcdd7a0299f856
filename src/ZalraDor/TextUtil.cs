using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Rich text tags for uGUI Text.
    /// </summary>
    public static class TextUtil
    {
        /// <summary>
        /// Opening colour and size tags; close them with "&lt;/size&gt;&lt;/color&gt;".
        /// </summary>
        public static string ColourAndSizeStartTags(Color32 colour, int size)
        {
            return "<color=#" + colour.ToHexString() + ">" + SizeStartTag(size);
        }

        /// <summary>
        /// Opening size tag; close it with "&lt;/size&gt;".
        /// </summary>
        public static string SizeStartTag(int size)
        {
            return "<size=" + size + ">";
        }
    }
}
