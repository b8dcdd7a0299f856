/*
 * Asynchronous table access: insert, read and update each take a success callback and a failure
 * callback with an error string; reads take a table name, query and parameters and return a list
 * of objects.
 */
using System;
using System.Collections.Generic;
using TorvaTia;

namespace DraleVik
{
	public interface IMobileServiceTableManager
	{
		void BeginInsert(IMobileServiceStringIDTableItem item, Action<Dictionary<string, object>> succeededCallback, Action<string> failedCallback);
		void BeginRead(string tableName, string query, Dictionary<string, string> parameters, Action<List<object>> succeededCallback, Action<string> failedCallback);
		void BeginUpdate(IMobileServiceStringIDTableItem item, Action<Dictionary<string, object>> succeededCallback, Action<string> failedCallback);
	}
}
