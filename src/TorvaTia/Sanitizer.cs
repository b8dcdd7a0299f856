using System;
using System.Globalization;
using System.Text;

namespace TorvaTia
{
	/// <summary>
	/// Escapes the names that a user types (maps, miniatures) before they are stored, sent to the service or put in
	/// rich text, and reverses that for display. Markup and quote characters, the backslash, control characters and
	/// '&amp;' itself become character entities ("&amp;lt;", "&amp;#39;", ...), so UnescapeUserInput(EscapeUserInput(s)) == s
	/// for any string s.
	/// </summary>
	public class Sanitizer
	{
		public Sanitizer()
		{
		}

		public string EscapeUserInput(string userInput)
		{
			if (userInput == null)
			{
				return null;
			}

			var escaped = new StringBuilder(userInput.Length);
			foreach (char c in userInput)
			{
				switch (c)
				{
				case '&':
					escaped.Append("&amp;");
					break;
				case '<':
					escaped.Append("&lt;");
					break;
				case '>':
					escaped.Append("&gt;");
					break;
				case '"':
					escaped.Append("&quot;");
					break;
				case '\'':
				case '\\':
					escaped.Append("&#").Append(((int)c).ToString(CultureInfo.InvariantCulture)).Append(';');
					break;
				default:
					if (char.IsControl(c))
					{
						escaped.Append("&#").Append(((int)c).ToString(CultureInfo.InvariantCulture)).Append(';');
					}
					else
					{
						escaped.Append(c);
					}
					break;
				}
			}
			return escaped.ToString();
		}

		public string UnescapeUserInput(string escapedInput)
		{
			if (escapedInput == null)
			{
				return null;
			}

			var unescaped = new StringBuilder(escapedInput.Length);
			int i = 0;
			while (i < escapedInput.Length)
			{
				char c = escapedInput[i];
				int end = c == '&' ? escapedInput.IndexOf(';', i + 1) : -1;
				char entityChar;
				if (end > i && TryDecodeEntity(escapedInput.Substring(i + 1, end - i - 1), out entityChar))
				{
					unescaped.Append(entityChar);
					i = end + 1;
				}
				else
				{
					// Not an entity: kept as it is.
					unescaped.Append(c);
					i++;
				}
			}
			return unescaped.ToString();
		}

		private static bool TryDecodeEntity(string entity, out char decoded)
		{
			decoded = '\0';
			switch (entity)
			{
			case "amp":
				decoded = '&';
				return true;
			case "lt":
				decoded = '<';
				return true;
			case "gt":
				decoded = '>';
				return true;
			case "quot":
				decoded = '"';
				return true;
			}

			int code;
			if (entity.Length > 1 && entity.Length <= 6 && entity[0] == '#' &&
				int.TryParse(entity.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out code) &&
				code <= char.MaxValue)
			{
				decoded = (char)code;
				return true;
			}
			return false;
		}
	}
}
