/*
 * Sends mobile-service HTTP requests and uploads or downloads blobs, and delivers results on the
 * main thread through IMainThreadTasks. MobileServiceHttpClient is the entry point; it hands plain
 * requests to MobileServiceHttpClientInternal. That class keeps per-request data in a shared
 * MobileServiceHttpClientState, and after a 401 it logs in again and replays the last request.
 * Requests and blob transfers pass through the same SerialTaskQueue in that state. A busy queue
 * takes the call back as a lambda that repeats it, and the success and failure wrappers call
 * Tasks.Finished so the next queued call can start. The AzureAsyncState classes carry the request,
 * body and callbacks through HttpWebRequest's Begin/End callbacks.
 */
using MiniJSON;
using System.Collections.Generic;
using System;
using System.Net;
using UnityEngine;
using DraleVik;
using TorvaTia;

namespace TorvaTia
{
    /// <summary>
    /// Carries only the web request, with no callbacks.
    /// </summary>
    public class AzureAsyncStateBase
    {
        public AzureAsyncStateBase(HttpWebRequest request)
        {
            Request = request;
        }

        public HttpWebRequest Request { get; private set; }
    }

    /// <summary>
    /// Carries the success and failure callbacks through an async web call. The subclasses add the
    /// request, the body or the response text.
    /// </summary>
    public class AzureAsyncStateWithActions
    {
        public AzureAsyncStateWithActions(Action<string> onSucceeded, Action<string> onFailed)
        {
            OnSucceeded = onSucceeded;
            OnFailed = onFailed;
        }

        public Action<string> OnSucceeded { get; private set; }
        public Action<string> OnFailed { get; private set; }
    }

    public class AzureAsyncStateWithRequest : AzureAsyncStateWithActions
    {
        public AzureAsyncStateWithRequest(HttpWebRequest request, Action<string> onSucceeded, Action<string> onFailed)
            : base(onSucceeded, onFailed)
        {
            Request = request;
        }

        public HttpWebRequest Request { get; private set; }
    }

    /// <summary>
    /// The upload path uses this type: the body bytes travel with the request until the request
    /// stream is open.
    /// </summary>
    public class AzureAsyncStateWithRequestContent : AzureAsyncStateWithRequest
    {
        public AzureAsyncStateWithRequestContent(byte[] content, HttpWebRequest request, Action<string> onSucceeded, Action<string> onFailed)
            : base(request, onSucceeded, onFailed)
        {
            Content = content;
        }

        public byte[] Content { get; private set; }
    }

    /// <summary>
    /// Pairs a response string with the callbacks that should receive it.
    /// </summary>
    public class AzureAsyncStateWithResponse : AzureAsyncStateWithActions
    {
        public AzureAsyncStateWithResponse(string response, Action<string> onSucceeded, Action<string> onFailed)
            : base(onSucceeded, onFailed)
        {
            Response = response;
        }

        public string Response { get; private set; }
    }

    /// <summary>
    /// The upload and download paths are implemented here on HttpWebRequest and WebClient. Plain
    /// requests go through the shared state and the IHttp passed in. The blob callbacks are held in
    /// fields, so the queue check must come before those fields are written.
    /// </summary>
    public class MobileServiceHttpClient : IMobileServiceHttpClient
    {
        public MobileServiceHttpClient(IAzureMobileServicesLogIn azureLogIn, ZalraDor.IHttp http, IMainThreadTasks mainThreadTasks)
        {
            this.azureLogIn = azureLogIn;
            this.http = http;
            this.mainThreadTasks = mainThreadTasks;
            // The same state object, and so the same task queue, is given to httpClientInternal in
            // Init. Requests and blob transfers therefore wait on each other.
            var backgroundThread = new BackgroundThread();
            state = new MobileServiceHttpClientState(azureLogIn, backgroundThread, http, mainThreadTasks);
            httpClientInternal = new MobileServiceHttpClientInternal();
        }

        public ZalraDor.IHttp ShortTermHttp { get { return http; } }

        /// <summary>
        /// Must run before any request or upload. It sets client and applicationHeader, which
        /// BeginUploadBlob reads, and it stores msClient on the shared state, where BeginRequest
        /// reads ApplicationUri, ApplicationKey and CurrentUser.
        /// </summary>
        public void Init(IMobileServiceClient msClient)
        {
            client = msClient;

            applicationHeader = new System.Net.WebHeaderCollection();
            applicationHeader.Add(RequestApplicationKeyHeader, client.ApplicationKey);

            httpClientInternal.Init(state, msClient);
        }

        private static void DoAction(Action action)
        {
            ZalraDor.SafeDebug.Log("DoAction()");
            action();
        }

        /// <summary>
        /// Logs, then invokes the callback with the response. It exists so lambdas posted to the
        /// main thread have a single call to make.
        /// </summary>
        private static void DoActionString(Action<string> action, string response)
        {
            ZalraDor.SafeDebug.Log("DoActionString()");
            action(response);
        }

        public void BeginDownloadBlob(string url, string destinationPath, Action onSucceeded, Action<string> onFailed)
        {
            ZalraDor.SafeDebug.Log("Downloading Blob at: " + url);

            // When the queue is busy, it receives a lambda that calls this method again with the
            // same arguments, and this call returns without touching any fields.
            if (state.Tasks.BusySoTaskQueuedToRunLater(() => { BeginDownloadBlob(url, destinationPath, onSucceeded, onFailed); } ))
            {
                return;
            }

            // These are stored only after the queue check, so they belong to the transfer that now
            // holds the queue. OnBlobDownloadSucceeded and OnBlobFailed read them back later.
            onBlobDownloadSucceeded = onSucceeded;
            onBlobFailed = onFailed;

            // The download blocks a new thread rather than the caller. It is given the wrappers,
            // not the caller's callbacks, so completion also calls Tasks.Finished.
            networkThread = new System.Threading.Thread(() => { BeginDownloadBlobCalledOffMainThread(url, destinationPath, OnBlobDownloadSucceeded, OnBlobFailed); });

            networkThread.Start();
        }

        /// <summary>
        /// Runs on the network thread. WebClient.DownloadFile blocks until the file is written. Any
        /// exception, including a malformed URL rejected by new Uri, becomes a failure posted to
        /// the main thread.
        /// </summary>
        public void BeginDownloadBlobCalledOffMainThread(string url, string destinationPath, Action onSucceeded, Action<string> onFailed)
        {
            ZalraDor.SafeDebug.Log("MobileServiceHttpClient.BeginDownloadBlobCalledOffMainThread()");

            var downloader = new System.Net.WebClient();

            try
            {
                downloader.DownloadFile(new Uri(url), destinationPath);
                mainThreadTasks.LogError("Blob download succeeded.");
                mainThreadTasks.Call(onSucceeded);
            }
            catch (Exception ex)
            {
                mainThreadTasks.LogError("Blob download failed. " + ex.Message);
                mainThreadTasks.Call(() => { DoActionString(onFailed, "Blob download failed. " + ex.Message); });
            }
        }

        private void DownloadBlobSucceeded(string response)
        {
            ZalraDor.SafeDebug.Log("DownloadBlobSucceeded()");
        }

        private void DownloadBlobFailed(string errorDescription)
        {
            ZalraDor.SafeDebug.Log("DownloadBlobFailed()");
        }

        /// <summary>
        /// Runs synchronously on the calling thread and does not use the task queue. Only the three
        /// exception types below are turned into onFailed; any other exception reaches the caller.
        /// On success, onSucceeded receives an empty string.
        /// </summary>
        public void BeginDownloadPNG(string url, string destinationPath, Action<string> onSucceeded, Action<string> onFailed)
        {
            mainThreadTasks.Log("MobileServiceHttpClient.BeginDownloadPNG() using URL: " + url);

            var downloader = new System.Net.WebClient();

            try
            {
                downloader.DownloadFile(url, destinationPath);
                mainThreadTasks.Log("Download of PNG image succeeded.");
                mainThreadTasks.Call(() => DoActionString(onSucceeded, string.Empty));
            }
            catch (ArgumentNullException)
            {
                // WebClient.DownloadFile throws ArgumentNullException when the address or the
                // destination file name is null.
                mainThreadTasks.LogError("Download of image failed, URL was null");
                mainThreadTasks.Call(() => DoActionString(onFailed, "URL was null"));
            }
            catch (System.Net.WebException ex)
            {
                mainThreadTasks.LogError("Download of image failed: " + ex.Message);
                mainThreadTasks.Call(() => DoActionString(onFailed, ex.Message));
            }
            catch (NotSupportedException)
            {
                // WebClient throws NotSupportedException when a download is started while another
                // is running on the same client.
                mainThreadTasks.LogError("Download of image failed, another download already in progress.");
                mainThreadTasks.Call(() => DoActionString(onFailed, "Another image download already in progress."));
            }
        }

        public void BeginRequest(string httpMethod, string uriString, string content, Action<string> onSucceeded, Action<string> onFailed)
        {
            // Passes the shared state along, because MobileServiceHttpClientInternal keeps no
            // fields of its own.
            httpClientInternal.BeginRequest(httpMethod, uriString, content, onSucceeded, onFailed, state);
        }

        /// <summary>
        /// Queued like the download. It reads the whole file into memory, then PUTs it as image/png
        /// with the application key header and, when a user is signed in, that user's
        /// authentication token.
        /// </summary>
        public void BeginUploadBlob(string fileName, string destinationUrl, Action<string> onSucceeded, Action<string> onFailed)
        {
            if (state.Tasks.BusySoTaskQueuedToRunLater(() => { BeginUploadBlob(fileName, destinationUrl, onSucceeded, onFailed); } ))
            {
                return;
            }

            onBlobUploadSucceeded = onSucceeded;
            onBlobFailed = onFailed;

            byte[] content;

            try
            {
                content = System.IO.File.ReadAllBytes(fileName);
            }
            catch (Exception ex)
            {
                mainThreadTasks.LogError("Failed to read file for blob upload. " + ex.Message);
                // Calls the wrapper directly, so the caller's failure callback runs on this thread
                // and the queue is released before returning.
                OnBlobFailed("Failed to read file for blob upload. " + ex.Message);
                return;
            }

            var request = (HttpWebRequest)WebRequest.Create(destinationUrl);
            request.ContentType = "image/png";
            request.Method = "PUT";
            request.Headers.Add(applicationHeader);

            if (client.CurrentUser != null)
            {
                request.Headers.Add(RequestAuthenticationHeader, client.CurrentUser.MobileServiceAuthenticationToken);
            }

            // The body and the wrapper callbacks travel in the async state. EndRequestStream
            // writes the body and then starts the response.
            request.BeginGetRequestStream(EndRequestStream, new AzureAsyncStateWithRequestContent(content, request, OnBlobUploadSucceeded, OnBlobFailed));
        }

        private void EndPNGRequest(IAsyncResult ar)
        {
            mainThreadTasks.Log("MobileServiceHttpClient.EndPNGRequest()");

            AzureAsyncStateWithRequest controlState;

            if (ar.AsyncState is AzureAsyncStateWithRequest)
            {
                controlState = (AzureAsyncStateWithRequest)ar.AsyncState;
            }
            else
            {
                mainThreadTasks.LogError("State returned from web request not recognised");
                return;
            }

            var response = controlState.Request.EndGetResponse(ar) as System.Net.HttpWebResponse;

            mainThreadTasks.Log("EndPNGRequest() got response");

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                mainThreadTasks.Log("Response status code was OK.");

                using (var responseStream = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    var responseString = responseStream.ReadToEnd();
                    mainThreadTasks.Log("Response content from mobile service request: " + responseString);
                }
            }
            else
            {
                controlState.OnFailed("Failed to download image. " + response.StatusCode + ": " + response.StatusDescription);
            }
        }

        /// <summary>
        /// Runs as the request-stream async callback. The whole body is written in one call and the
        /// stream is closed before asking for the response. A failure while opening or writing goes
        /// through the posted failure callback, which for uploads releases the queue.
        /// </summary>
        private void EndRequestStream(IAsyncResult ar)
        {
            if (ar.AsyncState is AzureAsyncStateWithRequestContent)
            {
                var state = (AzureAsyncStateWithRequestContent)ar.AsyncState;

                try
                {
                    using (var stream = state.Request.EndGetRequestStream(ar))
                    {
                        var length = state.Content.Length;
                        stream.Write(state.Content, 0, length);
                    }
                }
                catch (Exception ex)
                {
                    mainThreadTasks.LogError("Error when getting request stream. " + ex.Message);
                    mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Error when getting request stream. " + ex.Message));
                    return;
                }

                FinishBeginningTheRequest(state.Request, state.OnSucceeded, state.OnFailed);
            }
            else
            {
                // An unrecognised state only logs. No callback runs and Tasks.Finished is not
                // called.
                mainThreadTasks.LogError("Unrecognised state in EndRequestStream().");
            }
        }

        /// <summary>
        /// Starts reading the response with EndRequest as the callback. A WebException raised at
        /// this point is reported through onFailed on the main thread.
        /// </summary>
        private void FinishBeginningTheRequest(HttpWebRequest request, Action<string> onSucceeded, Action<string> onFailed)
        {
            mainThreadTasks.Log("FinishBeginningTheRequest.");

            try
            {
                request.BeginGetResponse(EndRequest, new AzureAsyncStateWithRequest(request, onSucceeded, onFailed));
            }
            catch (System.Net.WebException ex)
            {
                mainThreadTasks.LogError("WebException when beginning to get response.");
                mainThreadTasks.Call(() => DoActionString(onFailed, "Error when getting request from web. " + ex.Status + ": " + ex.Message));
            }
        }

        /// <summary>
        /// Completes any response started by FinishBeginningTheRequest. Status 200 and 201 both
        /// count as success, and the body text is posted to OnSucceeded. Any other status posts a
        /// generic failure message and logs the status code.
        /// </summary>
        private void EndRequest(IAsyncResult ar)
        {
            AzureAsyncStateWithRequest state;

            mainThreadTasks.Log("MobileServiceHttpClient.EndRequest()");

            if (ar.AsyncState is AzureAsyncStateWithRequest)
            {
                state = (AzureAsyncStateWithRequest)ar.AsyncState;
            }
            else
            {
                mainThreadTasks.LogError("State returned from web request not recognised");
                return;
            }

            if (state.Request != null)
            {
                mainThreadTasks.Log("request != null");
            }
            else
            {
                mainThreadTasks.Log("request was null");
            }

            System.Net.HttpWebResponse response;

            try
            {
                // Each of the four exception types caught below posts the same failure text with
                // the exception message and returns before the response is used.
                response = state.Request.EndGetResponse(ar) as System.Net.HttpWebResponse;
            }
            catch (ArgumentNullException ex)
            {
                mainThreadTasks.LogError("Error when ending request. " + ex.Message);
                mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Error when ending request. " + ex.Message));
                return;
            }
            catch (System.Net.WebException ex)
            {
                mainThreadTasks.LogError("Error when ending request. " + ex.Message);
                mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Error when ending request. " + ex.Message));
                return;
            }
            catch (System.InvalidOperationException ex)
            {
                mainThreadTasks.LogError("Error when ending request. " + ex.Message);
                mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Error when ending request. " + ex.Message));
                return;
            }
            catch (ArgumentException ex)
            {
                mainThreadTasks.LogError("Error when ending request. " + ex.Message);
                mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Error when ending request. " + ex.Message));
                return;
            }

            mainThreadTasks.Log("EndRequest() got response");

            if (state.OnSucceeded != null)
            {
                mainThreadTasks.Log("OnSucceeded != null");
            }
            else
            {
                mainThreadTasks.Log("OnSucceeded = null");
            }

            if ((response.StatusCode == System.Net.HttpStatusCode.OK) || (response.StatusCode == System.Net.HttpStatusCode.Created))
            {
                mainThreadTasks.Log("Response status code was good (" + response.StatusCode + ")");

                using (var responseStream = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    var responseString = responseStream.ReadToEnd();
                    mainThreadTasks.Log("Response content from mobile service request: " + responseString);
                    // The response text is read inside the using block, so the stream is disposed
                    // once it has been read. The callback itself runs later on the main thread.
                    mainThreadTasks.Call(() => DoActionString(state.OnSucceeded, responseString));
                }
            }
            else
            {
                mainThreadTasks.LogError("Response status code was not OK");
                mainThreadTasks.LogError("Response status code was: " + response.StatusCode + " " + response.StatusDescription);
                mainThreadTasks.Call(() => DoActionString(state.OnFailed, "Failed to get the response for a reason."));
            }

            // Closing the response releases the connection on both the success and the failure
            // status paths.
            response.Close();
        }

        /// <summary>
        /// These wrappers call the caller's callback first, then Tasks.Finished, so the next queued
        /// transfer or request can start.
        /// </summary>
        private void OnBlobDownloadSucceeded()
        {
            onBlobDownloadSucceeded();
            state.Tasks.Finished();
        }

        private void OnBlobFailed(string errorDescription)
        {
            onBlobFailed(errorDescription);
            state.Tasks.Finished();
        }

        private void OnBlobUploadSucceeded(string something)
        {
            onBlobUploadSucceeded(something);
            state.Tasks.Finished();
        }

        private const string RequestInstallationIdHeader = "X-ZUMO-INSTALLATION-ID";
        private const string RequestApplicationKeyHeader = "X-ZUMO-APPLICATION";
        private const string ZumoVersionHeader = "X-ZUMO-VERSION";
        private const string RequestAuthenticationHeader = "X-ZUMO-AUTH";
        private const string UserAgentHeader = "User-Agent";

        private const string RequestJsonContentType = "application/json";
        private System.Collections.Specialized.NameValueCollection applicationHeader;
        private IMobileServiceClient client;
        private IAzureMobileServicesLogIn azureLogIn;
        private ZalraDor.IHttp http;
        private Action lastRequestCopy;
        private IMainThreadTasks mainThreadTasks;
        private System.Threading.Thread networkThread;
        private Action<string> onRequestSucceeded;
        private Action<string> onFailed;
        private Action onBlobDownloadSucceeded;
        private Action<string> onBlobFailed;
        private Action<string> onBlobUploadSucceeded;
        private bool refreshingAuthentication;
        private MobileServiceHttpClientInternal httpClientInternal;
        private MobileServiceHttpClientState state;
    }
}

/// <summary>
/// Keeps no fields of its own. Every piece of per-request data lives in the
/// MobileServiceHttpClientState passed to each method, the same object the outer client uses.
/// </summary>
public class MobileServiceHttpClientInternal
{
    public MobileServiceHttpClientInternal()
    {
    }

    public void Init(MobileServiceHttpClientState state, TorvaTia.IMobileServiceClient client)
    {
        // BeginRequest reads the client from state, so this must run before the first request.
        state.MSClient = client;
    }

    /// <summary>
    /// The content must not be null: an empty string sends no Content-Type header, and any other
    /// string is sent as JSON.
    /// </summary>
    public void BeginRequest(string httpMethod, string uriString, string content, Action<string> onSucceeded, Action<string> onFailed, MobileServiceHttpClientState state)
    {
        if (state.Tasks.BusySoTaskQueuedToRunLater(() => { BeginRequest(httpMethod, uriString, content, onSucceeded, onFailed, state); }))
        {
            return;
        }

        ZalraDor.SafeDebug.Log("MobileServiceHttpClientInternal.BeginRequest()");

        // The callbacks are stored on the shared state after the queue check, so they always
        // belong to the request that holds the queue.
        state.OnRequestSucceeded = onSucceeded;
        state.OnRequestFailed = onFailed;

        // Plain string concatenation, with no separator inserted, so uriString must fit directly
        // after ApplicationUri.
        var url = state.MSClient.ApplicationUri + uriString;
        ZalraDor.SafeDebug.Log("MobileServiceHttpClientInternal.BeginRequest() using URL: " + url);

        // This request is captured so OnRefreshLogInSucceeded can replay it with the same
        // arguments after a fresh log-in.
        state.LastRequest = () => { BeginRequest(httpMethod, uriString, content, onSucceeded, onFailed, state); };

        var headers = new Dictionary<string, string>();

        headers.Add(MobileServiceHttpClientState.RequestApplicationKeyHeader, state.MSClient.ApplicationKey);

        if (state.MSClient.CurrentUser != null)
        {
            headers.Add(MobileServiceHttpClientState.RequestAuthenticationHeader, state.MSClient.CurrentUser.MobileServiceAuthenticationToken);
            ZalraDor.SafeDebug.Log("Mobile service authentication token added to header.");
        }
        else
        {
            ZalraDor.SafeDebug.Log("Mobile Service user was null.");
        }

        if (content.Length > 0)
        {
            headers.Add("Content-Type", MobileServiceHttpClientState.RequestJsonContentType);
        }

        // Success, transport failure and HTTP status errors each go to their own handler, and each
        // handler gets the same state.
        state.Http.CreateThenSend(httpMethod, url, s => OnRequestSucceeded(s, state), s => OnRequestFailed(s, state), s => OnRequestStatusCodeError(s, state), headers, content);
    }

    /// <summary>
    /// LastRequest is invoked before Tasks.Finished, so the replay goes through BeginRequest's
    /// queue check while the refreshing request has not yet reported Finished.
    /// RefreshingAuthentication stays true for the replay.
    /// </summary>
    private void OnRefreshLogInSucceeded(MobileServiceHttpClientState state)
    {
        ZalraDor.SafeDebug.Log("MobileServiceHttpClient.OnRefreshLogInSucceeded()");

        if (state.LastRequest != null)
        {
            state.LastRequest();
            state.Tasks.Finished();
        }
        else
        {
            OnRequestFailed("No request in queue after logging in.", state);
        }
    }

    private void OnRefreshLogInCancelled(MobileServiceHttpClientState state)
    {
        ZalraDor.SafeDebug.Log("MobileServiceHttpClient.OnRefreshLogInCancelled()");
        OnRequestFailed("Not authorized. Automatic log in cancelled.", state);
    }

    private void OnRefreshLogInFailed(string errorDescription, MobileServiceHttpClientState state)
    {
        ZalraDor.SafeDebug.Log("MobileServiceHttpClient.OnRefreshLogInFailed(" + errorDescription + ")");
        OnRequestFailed("Not authorized. Automatic log in failed. " + errorDescription, state);
    }

    /// <summary>
    /// LastRequest and the refresh flag are cleared before the callback, so the next request starts
    /// with no leftover replay or refresh state. Tasks.Finished comes last to release the queue.
    /// </summary>
    private void OnRequestFailed(string errorDescription, MobileServiceHttpClientState state)
    {
        state.LastRequest = null;
        state.RefreshingAuthentication = false;
        state.OnRequestFailed(errorDescription);
        state.Tasks.Finished();
    }

    /// <summary>
    /// Example trace: the first 401 sets RefreshingAuthentication and calls BeginLogIn. After the
    /// log-in succeeds, the request is replayed. If the replay gets any status error, including
    /// another 401, the flag is still set, so it fails with "Automatic log in failed with status
    /// code: 401." instead of looping.
    /// </summary>
    private void OnRequestStatusCodeError(int statusCode, MobileServiceHttpClientState state)
    {
        ZalraDor.SafeDebug.Log("MobileServiceHttpClientInternal.OnRequestStatusCodeError(" + statusCode + ")");

        if (state.RefreshingAuthentication)
        {
            OnRequestFailed("Automatic log in failed with status code: " + statusCode + ".", state);
        }
        else if (statusCode == (int)System.Net.HttpStatusCode.Unauthorized)
        {
            state.RefreshingAuthentication = true;
            ZalraDor.SafeDebug.Log("Refreshing login.");
            state.AzureLogIn.BeginLogIn(() => { OnRefreshLogInSucceeded(state); }, () => { OnRefreshLogInCancelled(state); }, (s) => { OnRefreshLogInFailed(s, state); });
        }
        else
        {
            OnRequestFailed("Request failed with status code: " + statusCode + ".", state);
        }
    }

    /// <summary>
    /// Mirrors OnRequestFailed: it clears the replay and refresh state, hands the response text to
    /// the stored callback, and then releases the queue.
    /// </summary>
    private void OnRequestSucceeded(string response, MobileServiceHttpClientState state)
    {
        state.LastRequest = null;
        state.RefreshingAuthentication = false;
        state.OnRequestSucceeded(response);
        state.Tasks.Finished();
    }
}

/// <summary>
/// Mutable data shared by the outer client and MobileServiceHttpClientInternal. The single callback
/// pair, LastRequest and RefreshingAuthentication describe one request at a time, and the serial
/// task queue enforces that.
/// </summary>
public class MobileServiceHttpClientState
{
    public const string RequestApplicationKeyHeader = "X-ZUMO-APPLICATION";
    public const string RequestAuthenticationHeader = "X-ZUMO-AUTH";
    public const string RequestJsonContentType = "application/json";

    public MobileServiceHttpClientState(IAzureMobileServicesLogIn azureLogIn, IBackgroundThread backgroundThread, ZalraDor.IHttp http, TorvaTia.IMainThreadTasks mainThreadTasks)
    {
        AzureLogIn = azureLogIn;
        BackgroundThread = backgroundThread;
        Http = http;
        MainThreadTasks = mainThreadTasks;
        Tasks = new DraleVik.SerialTaskQueue("MobileServiceHttpClientInternal");
    }

    public IAzureMobileServicesLogIn AzureLogIn { get; private set; }
    public IBackgroundThread BackgroundThread { get; private set; }
    public ZalraDor.IHttp Http { get; private set; }
    /// <summary>
    /// Set by BeginRequest and cleared on success or failure. It is non-null only while a request
    /// is running or waiting for a log-in refresh.
    /// </summary>
    public Action LastRequest { get; set; }
    public TorvaTia.IMainThreadTasks MainThreadTasks { get; private set; }
    public TorvaTia.IMobileServiceClient MSClient { get; set; }
    public Action<string> OnRequestFailed { get; set; }
    public Action<string> OnRequestSucceeded { get; set; }
    public SerialTaskQueue Tasks { get; private set; }
    /// <summary>
    /// True from the first 401 until the request, or its replay, finishes either way.
    /// </summary>
    public bool RefreshingAuthentication { get; set; }
}
