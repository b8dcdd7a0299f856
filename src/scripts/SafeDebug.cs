using MiniJSON;
using System;
using System.Security;
using System.Threading;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Excludes Debug.Log* messages from release builds without needing to add #ifs everywhere. Also catches security errors (because sometimes debug methods are OK to call and they do have security issues).
    /// </summary>
    public static class SafeDebug
    {
        public enum eRichTextColour { normal, lightblue, blue, orange }

        private static Thread mainThread = null;

        public static void EnableIfDebug(string androidLoggerFullClassName)
        {
        }

        public static void ClearUserLog()
        {
        }

        public static void Log(string message)
        {
        }

		/// <summary>
		/// The normal colour is logged without a tag. Any other colour wraps the message in a color
		/// tag named after the enum value, for example color=orange.
		/// </summary>
		public static void Log(eRichTextColour colour, string message)
		{
			if (colour == eRichTextColour.normal)
			{
				SafeDebug.Log(message);
			}
			else
			{
				SafeDebug.Log("<color=" + colour.ToString() + ">" + message + "</color>");
			}
		}

        public static void LogError(string message)
        {
			bool isLoggingError = true;
			if (isLoggingError)
			{
				// Both exceptions are swallowed, so logging an error never throws into the caller.
				try
				{
					Debug.LogError(message);
				}
				catch (MissingMethodException e)
				{
					// Thrown by the library because we're trying to use it from a thread other than the main thread. Let's just swallow the exception
				}
				catch (SecurityException e)
				{
					// Thrown when the calling assembly isn't trusted. Let's just swallow the exception
				}
			}
        }

        public static void LogToUser(string message)
        {
        }

        /// <summary>
        /// Browsers don't like these chars, this makes it safe to log it.
        /// </summary>
        private static string BrowserLoggable(string message)
        {
            string loggable = Uri.EscapeUriString(message);

            // Escapes everything first, turns apostrophes into the word squot, then restores
            // spaces, angle brackets and percent signs.
            string escapedApos = loggable.Replace("'", "squot");
            escapedApos = escapedApos.Replace("%20", " ");
            escapedApos = UnescapeAndReplace("%3C", escapedApos);
            escapedApos = UnescapeAndReplace("%3E", escapedApos);
            // The percent sign must be restored last. Input %3C escapes to %253C and ends as %3C;
            // restoring %25 earlier would turn it into a literal less-than sign.
            escapedApos = UnescapeAndReplace("%25", escapedApos);

            return escapedApos;
        }

        public static void LogWithTime(string message)
        {
        }

        public static void LogWithTime(eRichTextColour colour, string message)
        {
        }

        private static string UnescapeAndReplace(string findEscaped, string findIn)
        {
            // Replaces every occurrence of the escape sequence with its decoded character, for
            // example %3E with a greater-than sign.
            return findIn.Replace(findEscaped, Uri.UnescapeDataString(findEscaped));
        }
    }
}
