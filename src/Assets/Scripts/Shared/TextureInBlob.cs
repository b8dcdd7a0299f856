/*
 * Reads a blob entry's name and URL from a parsed JSON object. Deserialize returns false if either
 * key is missing or holds a non-string value. Name may already be set when the URL check then
 * fails.
 */
using System.Collections.Generic;
using ZalraDor;

namespace DraleVik
{
	public class TextureInBlob
	{
		private const string nameKey = "name";
		private const string urlKey = "url";

		public TextureInBlob()
		{
		}

		public string Name { get; private set; }

		public string Url { get; private set; }

		public bool Deserialize(Dictionary<string, object> jsonDict)
		{
			try
			{
				object value;
				if (jsonDict.TryGetValue(TextureInBlob.nameKey, out value))
				{
					// A null value casts without error and the concatenation turns it into an
					// empty string. A number or other non-string throws InvalidCastException,
					// which is caught below.
					this.Name = (string)value + string.Empty;
				}
				else
				{
					return false;
				}
				if (jsonDict.TryGetValue(TextureInBlob.urlKey, out value))
				{
					this.Url = (string)value + string.Empty;
				}
				else
				{
					return false;
				}
			}
			catch (System.InvalidCastException)
			{
				return false;
			}
			return true;
		}
	}
}
