/*
 * Named table on a mobile service client, with callback-based insert, read and update, plus Clear.
 */
using System;

namespace TorvaTia
{
	public interface IMobileServiceTable
	{
		IMobileServiceClient MobileServiceClient { get; }
		string TableName { get; }

		void BeginInsert(IMobileServiceTableItem item, Action<string> succeededCallback, Action<string> failedCallback);
		/// <summary>
		/// Unlike insert and update, a successful read passes no string to its callback.
		/// </summary>
		void BeginRead(string query, System.Collections.Generic.Dictionary<string, string> parameters, Action succeededCallback, Action<string> failedCallback);
		void BeginUpdate(IMobileServiceTableItem item, Action<string> succeededCallback, Action<string> failedCallback);

		void Clear();
	}
}
