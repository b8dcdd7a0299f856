/*
 * Key-value string preferences with defaults, key deletion and an explicit Save call.
 */
namespace DraleVik
{
	public interface IPlayerPrefs
	{
		void SetString(string key, string theValue);

		string GetString(string key, string defaultValue);

		void DeleteKey(string key);

		void Save();
	}
}
