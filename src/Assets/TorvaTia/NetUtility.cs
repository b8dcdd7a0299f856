using System;

namespace TorvaTia
{
    public static class NetUtility
    {
        /// <summary>
        /// Escapes the text for use in an address (a path segment or a query value).
        /// </summary>
        public static string EscapeURL(string text)
        {
            return Uri.EscapeDataString(text ?? string.Empty);
        }
    }
}
