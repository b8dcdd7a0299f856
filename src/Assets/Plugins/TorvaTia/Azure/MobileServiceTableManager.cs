/*
 * Runs insert, update and paged read requests against mobile service tables strictly one at a
 * time. Each public Begin method first asks the SerialTaskQueue whether an operation is running.
 * If one is, it queues a closure that calls the same method again later. Otherwise it marks the
 * queue busy, stores the caller's callbacks in fields and starts an HTTP request. Every completion
 * handler reports through the stored callbacks and then calls tasks.Finished(). That call frees
 * the queue and starts the next queued operation, so a handler path that skipped it would stall
 * all later requests. A read keeps fetching pages of RequestTop rows into readResponseList until a
 * page comes back short.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public class MobileServiceTableManager : DraleVik.IMobileServiceTableManager
    {
        /// <summary>
        /// HTTP verb BeginUpdate uses to change an existing row addressed by its ID.
        /// </summary>
        private const string patchHttpMethod = "PATCH";
        /// <summary>
        /// Page size for reads, and any page with fewer rows ends the read. Example: 120 rows
        /// arrive as pages of 50, 50 and 20, and the third ends it. With exactly 100 rows, a third
        /// request returns 0 rows, which is also below 50, so the read still ends.
        /// </summary>
        private const int RequestTop = 50;

        /// <summary>
        /// These callback fields are overwritten by whichever Begin method is running and read by
        /// its handlers. Sharing them works only because the queue lets one operation run at a
        /// time.
        /// </summary>
        private Action<List<object>> readSucceededCallback;
        private Action<Dictionary<string, object>> insertOrUpdateSucceededCallback;
        private Action<string> succeededCallback;
        private Action<string> failedCallback;
        private ILogger logger;
        /// <summary>
        /// Rows gathered across all pages of the current read. BeginRead assigns a new list, so a
        /// list already handed to an earlier callback is not cleared.
        /// </summary>
        private List<object> readResponseList;
        /// <summary>
        /// Row offset for the next page, advanced by the row count of each full page.
        /// </summary>
        private int requestSkip;
        /// <summary>
        /// Busy from the moment a Begin method proceeds until one of its handlers calls Finished.
        /// </summary>
        private DraleVik.SerialTaskQueue tasks;

        public MobileServiceTableManager(IMobileServiceClient client, ILogger logger)
        {
            this.logger = logger;
            this.MobileServiceClient = client;
            // The name only appears in the queue's log messages.
            this.tasks = new DraleVik.SerialTaskQueue("MobileServiceTableManager");
        }

        /// <summary>
        /// Returns the client which was provided in the constructor.
        /// </summary>
        public IMobileServiceClient MobileServiceClient { get; private set; }

        /// <summary>
        /// Queues or begins an insert async operation.
        /// </summary>
        /// <param name="item">
        /// The item to insert.
        /// The IMobileServiceTableItem.TableName property must be set.
        /// </param>
        /// <param name="succeededCallback">
        /// Callback that handles the deserialized response.
        /// </param>
        /// <param name="failedCallback">
        /// Callback that handles the error message if the insert request fails.
        /// </param>
        public void BeginInsert(IMobileServiceStringIDTableItem item, Action<Dictionary<string, object>> succeededCallback, Action<string> failedCallback)
        {
            SafeDebug.Log("MobileServiceTableManager.BeginInsert()");
            // When busy, the lambda captures the arguments and Finished later calls BeginInsert
            // again. That second call finds the queue free, marks it busy and continues past this
            // check.
            if (this.tasks.BusySoTaskQueuedToRunLater(() => { this.BeginInsert(item, succeededCallback, failedCallback); }))
            {
                SafeDebug.Log("MobileServiceTableManager.BeginInsert() queued.");
                return;
            }
            SafeDebug.Log("MobileServiceTableManager.BeginInsert() running.");

            // Callbacks are stored only after the queue is acquired, so a queued call cannot
            // overwrite the callbacks of the operation still running.
            this.insertOrUpdateSucceededCallback = succeededCallback;
            this.failedCallback = failedCallback;

            string fragment = MobileServiceUrlBuilder.GetUriFragment(item.TableName);
            string content = item.Serialize();
            SafeDebug.Log("About to begin request");
            // Insert and update share the same success handler, which expects the stored row back
            // as a JSON object.
            this.MobileServiceClient.HttpClient.BeginRequest("POST", fragment, content, this.OnInsertOrUpdateSucceeded, this.OnInsertFailed);
        }

        private void OnInsertFailed(string errorMessage)
        {
            SafeDebug.Log("MobileServiceTableManager.OnInsertFailed()");

            // The caller's failure callback runs before Finished, and Finished may start the next
            // queued operation immediately.
            this.failedCallback(errorMessage);

            this.tasks.Finished();
        }

        /// <summary>
        /// Queues or begins a read async operation.
        /// </summary>
        /// <param name="tableName">
        /// Name of the table.
        /// </param>
        /// <param name="query">
        /// The URL segment of an OData query.
        /// </param>
        /// <param name="parameters">
        /// The dictionary of parameters is composed to the end of the query before the HTTP request is made.
        /// </param>
        /// <param name="succeededCallback">
        /// The callback receiving all rows read.
        /// </param>
        /// <param name="failedCallback">
        /// The callback receiving the error message.
        /// </param>
        public void BeginRead(string tableName, string query, Dictionary<string, string> parameters, Action<List<object>> succeededCallback, Action<string> failedCallback)
        {
            SafeDebug.Log("MobileServiceTableManager.BeginRead() " + tableName + ".");
            if (this.tasks.BusySoTaskQueuedToRunLater(() => { this.BeginRead(tableName, query, parameters, succeededCallback, failedCallback); }))
            {
                SafeDebug.Log("MobileServiceTableManager.BeginRead() " + tableName + " queued.");
                return;
            }
            SafeDebug.Log("MobileServiceTableManager.BeginRead() " + tableName + " running.");

            // Page state is reset here, after the queue is acquired, because a previous read may
            // have left rows and an offset behind.
            this.readSucceededCallback = succeededCallback;
            this.failedCallback = failedCallback;
            this.readResponseList = new List<object>();
            this.requestSkip = 0;

            SafeDebug.Log("About to begin request");
            // The first page is requested with $skip=0.
            this.SendGetRequestPagedAsync(tableName, query, parameters);
        }

        private void OnReadFailed(string errorMessage)
        {
            SafeDebug.Log("MobileServiceTableManager.OnReadFailed()");

            this.failedCallback(errorMessage);

            this.tasks.Finished();
        }

        /// <summary>
        /// Only a response that parses to a JSON object counts as success. Unparsable text or a
        /// JSON array goes to failedCallback instead.
        /// </summary>
        private void OnInsertOrUpdateSucceeded(string responseString)
        {
            SafeDebug.Log("MobileServiceTableManager.OnInsertOrUpdateSucceeded() with \"" + responseString + "\".");

            JSONHelper jsonh = new JSONHelper(this.logger);
            object parsedObject;

            if (jsonh.Deserialize(responseString, out parsedObject) && parsedObject is Dictionary<string, object>)
            {
                SafeDebug.Log("MobileServiceTableManager.OnInsertOrUpdateSucceeded() calling insertOrUpdateSucceededCallback()");
                var response = (Dictionary<string, object>)parsedObject;
                this.insertOrUpdateSucceededCallback(response);
            }
            else
            {
                SafeDebug.Log("MobileServiceTableManager.OnInsertOrUpdateSucceeded() calling failedCallback()");
                SafeDebug.LogError("Failed to deserialize the response after updating or inserting. Response: \"" + responseString + "\".");
                this.failedCallback("Failed to deserialize the response after updating or inserting.");
            }

            // Reached on both branches, so the queue is released whether or not the response could
            // be used.
            this.tasks.Finished();
        }

        /// <summary>
        /// The table name, original query and parameters are passed back in so each next page is
        /// built from the same inputs and only the skip changes.
        /// </summary>
        private void OnReadPageSucceeded(string responseString, string tableName, string originalQuery, Dictionary<string, string> parameters)
        {
            SafeDebug.Log("MobileServiceTableManager.OnReadPageSucceeded() must now deserialize: " + responseString);

            object responseObject = Json.Deserialize(responseString);

            // A result that is not a JSON array, such as an object or null from unparsable text,
            // fails the whole read. Rows gathered from earlier pages are then not delivered.
            if (responseObject is List<object>)
            {
                var responseList = (List<object>)responseObject;

                this.readResponseList.AddRange(responseList);

                int countRead = responseList.Count;

                if (countRead < RequestTop)
                {
                    // We finished.
                    SafeDebug.Log("Table responseObject is a List<object> with Count: " + responseList.Count);
                    // The caller receives the accumulated list of all pages, not just the last
                    // one.
                    this.readSucceededCallback(this.readResponseList);
                    this.tasks.Finished();
                }
                else
                {
                    // We must request an extra page.
                    this.requestSkip += countRead;
                    SafeDebug.Log("Requesting additional page for query, skipping " + this.requestSkip + ".");
                    // Finished is deliberately not called here, so the queue stays busy across all
                    // pages of one read.
                    this.SendGetRequestPagedAsync(tableName, originalQuery, parameters);
                }
            }
            else
            {
                SafeDebug.Log("Table responseObject not a List<object>");
                this.failedCallback("Table data not recognised.");
                this.tasks.Finished();
            }
        }

        /// <summary>
        /// Delivers a single response list as-is, with no paging or accumulation.
        /// </summary>
        private void OnReadSucceeded(string responseString)
        {
            SafeDebug.Log("MobileServiceTableManager.OnReadSucceeded() must now deserialize: " + responseString);

            object responseObject = Json.Deserialize(responseString);

            if (responseObject is List<object>)
            {
                var responseList = (List<object>)responseObject;
                SafeDebug.Log("Table responseObject is a List<object> with Count: " + responseList.Count);
                this.readSucceededCallback(responseList);
            }
            else
            {
                SafeDebug.Log("Table responseObject not a List<object>");
                this.failedCallback("Table data not recognised.");
            }

            this.tasks.Finished();
        }

        /// <summary>
        /// Queues or begins an update async operation.
        /// </summary>
        /// <param name="item">
        /// The item to update.
        /// </param>
        /// <param name="succeededCallback">
        /// The callback.
        /// </param>
        /// <param name="failedCallback">
        /// The callback.
        /// </param>
        public void BeginUpdate(IMobileServiceStringIDTableItem item, Action<Dictionary<string, object>> succeededCallback, Action<string> failedCallback)
        {
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate()");
            // Same queue-or-run pattern as BeginInsert.
            if (this.tasks.BusySoTaskQueuedToRunLater(() => { this.BeginUpdate(item, succeededCallback, failedCallback); }))
            {
                SafeDebug.Log("MobileServiceTableManager.BeginUpdate() queued.");
                return;
            }
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() running for table: \"" + item.TableName + "\".");

            this.insertOrUpdateSucceededCallback = succeededCallback;
            this.failedCallback = failedCallback;

            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() 1");
            string fragment = MobileServiceUrlBuilder.GetUriFragment(item.TableName);
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() 2");
            // The row ID is appended to the table fragment so the PATCH targets one row.
            string path = MobileServiceUrlBuilder.CombinePaths(fragment, item.ID.ToString());
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() 3");
            string content = item.Serialize();
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() About to begin request with content: \"" + content + "\".");
            // Success reuses the insert handler; failure goes to OnUpdateFailed, which also
            // releases the queue.
            this.MobileServiceClient.HttpClient.BeginRequest(patchHttpMethod, path, content, this.OnInsertOrUpdateSucceeded, this.OnUpdateFailed);
            SafeDebug.Log("MobileServiceTableManager.BeginUpdate() 4");
        }

        private void OnUpdateFailed(string errorDescription)
        {
            SafeDebug.Log("MobileServiceTableManager.OnUpdateFailed()");
            this.failedCallback(errorDescription);
            this.tasks.Finished();
        }

        /// <summary>
        /// Builds one page's URL from the original query, the current offset and the extra
        /// parameters. Example: query "$filter=x" at skip 50 gives
        /// "$filter=x&amp;$skip=50&amp;$top=50", followed by "&amp;" and the parameter string when
        /// that is non-empty.
        /// </summary>
        private void SendGetRequestPagedAsync(string tableName, string originalQuery, Dictionary<string, string> parameters)
        {
            string pagedQuery = string.Empty;

            string paging = "$skip=" + this.requestSkip + "&$top=" + RequestTop;
            // An empty query takes the paging part alone, avoiding a leading "&".
            if (string.IsNullOrEmpty(originalQuery))
            {
                pagedQuery = paging;
            }
            else
            {
                pagedQuery = originalQuery + "&" + paging;
            }

            string uriFragment = MobileServiceUrlBuilder.GetUriFragment(tableName);
            string paramString = MobileServiceUrlBuilder.GetQueryString(parameters);
            if (!String.IsNullOrEmpty(paramString))
            {
                pagedQuery = pagedQuery + '&' + paramString;
            }
            string path = MobileServiceUrlBuilder.CombinePathAndQuery(uriFragment, pagedQuery);

            SafeDebug.Log("About to begin paged request for " + tableName);
            // The lambda captures the read's inputs so OnReadPageSucceeded can request the next
            // page. A failure on any page goes to OnReadFailed, which releases the queue.
            this.MobileServiceClient.HttpClient.BeginRequest("GET", path, string.Empty, (string s) => { this.OnReadPageSucceeded(s, tableName, originalQuery, parameters); }, this.OnReadFailed);
        }
    }
}
