/*
 * Named table holding items in a string-keyed dictionary, with Clear and a Deserialize that
 * returns a bool and reads a JSON object list.
 */
using System.Collections.Generic;
using DraleVik;
using TorvaTia;

public interface IMobileServiceStringIDTable<T> where T : IMobileServiceStringIDTableItem
{
	Dictionary<string, T> items { get; }
	string Name { get; }

	void Clear();
	bool Deserialize(List<object> jsonList);
}
