/*
 * Base for a client-side table that talks to a mobile service over HTTP. Inserts and updates send
 * one item's JSON, and reads fetch rows in pages and hand each page to the subclass's Deserialize.
 * Every request goes through MobileServiceClient.HttpClient.BeginRequest with a path built from
 * TableName, and results come back through the callbacks the caller passed. Those callbacks are
 * kept in shared fields, so a later Begin call replaces the ones a pending read will use. A read
 * keeps calling itself, advancing requestSkip, until a page comes back shorter than RequestTop,
 * and only then reports success.
 */
using System;
using System.Collections.Generic;

public abstract class MobileServiceTable : TorvaTia.IMobileServiceTable
{
    /// <summary>
    /// The logger is kept for subclasses, which pass it to each item they build; this class itself
    /// logs through SafeDebug.
    /// </summary>
    public MobileServiceTable(string tableName, TorvaTia.IMobileServiceClient client, ZalraDor.ILogger logger)
    {
        this.TableName = tableName;
        this.MobileServiceClient = client;
        this.logger = logger;
    }

    public TorvaTia.IMobileServiceClient MobileServiceClient { get; private set; }
    public string TableName { get; private set; }

    #region public functions (IMobileServiceTable)
    /// <summary>
    /// Posts the item's full Serialize output to the table's path. The server's response string is
    /// handed to succeededCallback unparsed.
    /// </summary>
    public void BeginInsert(TorvaTia.IMobileServiceTableItem item, Action<string> succeededCallback, Action<string> failedCallback)
    {
        ZalraDor.SafeDebug.Log("MobileServicesTable.BeginInsert()");

        this.succeededCallback = succeededCallback;
        this.failedCallback = failedCallback;

        string path = TorvaTia.MobileServiceUrlBuilder.GetUriFragment(this.TableName);
        string jsonString = item.Serialize();

        ZalraDor.SafeDebug.Log("About to begin request");
        // The lambda puts this call's own succeededCallback back into the shared field just before
        // InsertSucceeded reads it, so a Begin call made while this request was pending cannot
        // redirect its result. Failures go straight to the passed callback.
        this.MobileServiceClient.HttpClient.BeginRequest("POST", path, jsonString, s => { this.succeededCallback = succeededCallback; this.InsertSucceeded(s); }, failedCallback);
    }

    /// <summary>
    /// This variant sends only the SerializeDirty output and appends the caller's query to the
    /// table path through CombinePathAndQuery.
    /// </summary>
    public void BeginInsert(TorvaTia.IMobileServiceTableItem item, string query, Action<string> succeededCallback, Action<string> failedCallback)
    {
        ZalraDor.SafeDebug.Log("MobileServicesTable.BeginInsert()");

        this.succeededCallback = succeededCallback;
        this.failedCallback = failedCallback;

        var path = TorvaTia.MobileServiceUrlBuilder.GetUriFragment(this.TableName);
        var fullRequest = TorvaTia.MobileServiceUrlBuilder.CombinePathAndQuery(path, query);

        var jsonString = item.SerializeDirty();

        ZalraDor.SafeDebug.Log("About to begin special insert request");
        this.MobileServiceClient.HttpClient.BeginRequest("POST", fullRequest, jsonString, s => { this.succeededCallback = succeededCallback; this.InsertSucceeded(s); }, failedCallback);
    }

    /// <summary>
    /// Starts a paged read. requestSkip is reset to zero so a new read always begins at the first
    /// row, even after an earlier read advanced it. Rows accumulate in whatever the subclass's
    /// Deserialize fills, and nothing here clears that first.
    /// </summary>
    public void BeginRead(string query, Dictionary<string, string> parameters, Action succeededCallback, Action<string> failedCallback)
    {
        ZalraDor.SafeDebug.Log("MobileServicesTable.BeginRead() " + this.TableName);

        this.readSucceededCallback = succeededCallback;
        this.failedCallback = failedCallback;

        this.requestSkip = 0;

        this.SendGetRequestPagedAsync(query, parameters);
    }
    #endregion

    #region private functions
    /// <summary>
    /// Builds one page request from the caller's query, the paging terms and the extra parameters.
    /// For example, with originalQuery "$filter=a" and requestSkip 50 the query becomes
    /// "$filter=a&amp;$skip=50&amp;$top=50", followed by "&amp;" and the GetQueryString result when
    /// that is non-empty.
    /// </summary>
    private void SendGetRequestPagedAsync(string originalQuery, Dictionary<string, string> parameters)
    {
        string query = string.Empty;
        var paging = "$skip=" + this.requestSkip + "&$top=" + RequestTop;
        if (string.IsNullOrEmpty(originalQuery))
        {
            query = paging;
        }
        else
        {
            query = originalQuery + "&" + paging;
        }

        string path = TorvaTia.MobileServiceUrlBuilder.GetUriFragment(this.TableName);

        var queryString = TorvaTia.MobileServiceUrlBuilder.GetQueryString(parameters);
        if (string.IsNullOrEmpty(queryString) == false)
        {
            query = query + '&' + queryString;
        }
        var fullRequest = TorvaTia.MobileServiceUrlBuilder.CombinePathAndQuery(path, query);

        ZalraDor.SafeDebug.Log("About to begin request for " + this.TableName);

        // originalQuery and parameters are captured so the next page can be built from the same
        // terms. The failure callback is read from the shared field at the moment each page is
        // requested.
        this.MobileServiceClient.HttpClient.BeginRequest("GET", fullRequest, string.Empty, s => { this.ReadPageSucceeded(s, originalQuery, parameters); }, this.failedCallback);
    }

    private void InsertSucceeded(string responseString)
    {
        ZalraDor.SafeDebug.Log("MobileServiceTable.InsertSucceeded() with " + responseString);
        this.succeededCallback.Invoke(responseString);
    }

    /// <summary>
    /// Handles one page: the body must parse to a JSON array and the subclass must accept it. The
    /// row count then decides between finishing and asking for another page.
    /// </summary>
    private void ReadPageSucceeded(string responseString, string originalQuery, Dictionary<string, string> parameters)
    {
        ZalraDor.SafeDebug.Log("MobileServiceTable.ReadPageSucceeded() for " + this.TableName);

        ZalraDor.SafeDebug.Log("Table " + this.TableName + " must now deserialize this: " + responseString);
        var responseObject = MiniJSON.Json.Deserialize(responseString);

        if (responseObject is List<object>)
        {
            ZalraDor.SafeDebug.Log("Table " + this.TableName + " responseObject is a List<object>");
            var jsonList = (List<object>)responseObject;
            if (this.Deserialize(jsonList))
            {
                //We have to keep track of how many entries we're getting in the request and assume that if
                //we don't get exactly the number of entries we requested, we're done
                var responseCount = jsonList.Count;
                // With RequestTop 50, a page of 50 moves requestSkip from 0 to 50 and asks again,
                // and a following page of 20 ends the read. If the table holds exactly 50 rows,
                // the second request returns an empty array, Deserialize gets zero rows and the
                // read ends.
                if (responseCount < RequestTop)
                {
                    ZalraDor.SafeDebug.Log("Deserialization of " + this.TableName + " complete.");
                    this.readSucceededCallback.Invoke();
                }
                else
                {
                    //We got the same number we requested, so it's possible there are more we should request
                    this.requestSkip += responseCount;

                    ZalraDor.SafeDebug.Log("Requesting additional page for query, skipping " + this.requestSkip + ".");

                    this.SendGetRequestPagedAsync(originalQuery, parameters);
                }
            }
            else
            {
                ZalraDor.SafeDebug.Log("Derserialization of table " + this.TableName + " failed.");
                // A rejected page stops the read. Rows from earlier pages, and any rows of this
                // page accepted before the failure, stay in the subclass's store.
                this.failedCallback.Invoke("Table deserialization failed.");
            }
        }
        else
        {
            ZalraDor.SafeDebug.Log("Table responseObject not a List<object>");
            this.failedCallback.Invoke("Table data not recognised.");
        }
    }

    /// <summary>
    /// Single-shot counterpart of ReadPageSucceeded: it makes the same checks and calls the same
    /// callbacks, but never requests another page.
    /// </summary>
    private void ReadSucceeded(string responseString)
    {
        ZalraDor.SafeDebug.Log("MobileServiceTable.ReadSucceeded() for " + this.TableName);

        ZalraDor.SafeDebug.Log("Table " + this.TableName + " must now deserialize this: " + responseString);
        var responseObject = MiniJSON.Json.Deserialize(responseString);

        if (responseObject is List<object>)
        {
            ZalraDor.SafeDebug.Log("Table " + this.TableName + " responseObject is a List<object>");
            var jsonList = (List<object>)responseObject;
            if (this.Deserialize(jsonList))
            {
                ZalraDor.SafeDebug.Log("Deserialization of " + this.TableName + " complete.");
                this.readSucceededCallback.Invoke();
            }
            else
            {
                ZalraDor.SafeDebug.Log("Derserialization of table " + this.TableName + " failed.");
                this.failedCallback.Invoke("Table deserialization failed.");
            }
        }
        else
        {
            ZalraDor.SafeDebug.Log("Table responseObject not a List<object>");
            this.failedCallback.Invoke("Table data not recognised.");
        }
    }    

    /// <summary>
    /// Sends only the dirty columns with PATCH to the table path combined with the item's numeric
    /// ItemID as text.
    /// </summary>
    public void BeginUpdate(TorvaTia.IMobileServiceTableItem item, Action<string> succeededCallback, Action<string> failedCallback)
    {
        ZalraDor.SafeDebug.Log("MobileServicesTable.BeginUpdate()");

        this.succeededCallback = succeededCallback;
        this.failedCallback = failedCallback;

        string uri = TorvaTia.MobileServiceUrlBuilder.GetUriFragment(this.TableName);
        string uriWithId = TorvaTia.MobileServiceUrlBuilder.CombinePaths(uri, item.ItemID.ToString());
        string jsonString = item.SerializeDirty();

        ZalraDor.SafeDebug.Log("About to begin request");
        this.MobileServiceClient.HttpClient.BeginRequest(MobileServiceTable.patchHttpMethod, uriWithId, jsonString, s => { this.succeededCallback = succeededCallback; this.UpdateSucceeded(s); }, failedCallback);
    }

    private void UpdateSucceeded(string responseString)
    {
        ZalraDor.SafeDebug.Log("MobileServiceTable.UpdateSucceeded() with " + responseString);
        this.succeededCallback.Invoke(responseString);
    }
    #endregion

    #region protected variables
    protected ZalraDor.ILogger logger;
    #endregion

    #region private variables
    private const string patchHttpMethod = "PATCH";

    /// <summary>
    /// Page size for reads. A page with fewer rows than this is taken as the last one.
    /// </summary>
    private const int RequestTop = 50;

    private Action readSucceededCallback;
    private Action<string> succeededCallback;
    private Action<string> failedCallback;
    /// <summary>
    /// Offset of the next page. BeginRead resets it, and each full page advances it by that page's
    /// row count.
    /// </summary>
    private int requestSkip;
    #endregion

    #region abstract functions
    public abstract void Clear();
    /// <summary>
    /// Called once per page with the parsed array; returning false fails the whole read.
    /// </summary>
    protected abstract bool Deserialize(List<object> jsonList);
    #endregion
}
