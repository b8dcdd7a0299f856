/*
 * Sends HTTP requests through one shared HttpClient and brings each answer back to Unity's main
 * thread. CreateThenSend builds the request, puts any Content-Type header on the body and the
 * other headers on the request, then starts Send as a task. It also starts an Answer coroutine
 * that polls the task once per frame. Answer calls exactly one callback: onFailed when no answer
 * came, onSucceeded for a 2xx status, and otherwise onHttpError, or onFailed when that is null. A
 * malformed method or URL goes through the same Answer path with an already completed task, so its
 * callback runs at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using ZalraDor;

/// <summary>
/// Sends HTTP requests on a background task and answers on the main thread, in a coroutine of this behaviour.
/// </summary>
public class HttpBehaviour : MonoBehaviour, IHttp
{
    /// <summary>
    /// Outcome of one request: a non-null Error means no answer came; otherwise StatusCode and Body
    /// hold the answer.
    /// </summary>
    private class Response
    {
        public string Body;
        public string Error;
        public int StatusCode;
    }

    /// <summary>
    /// One client for all requests, shared by every instance.
    /// </summary>
    private static readonly HttpClient client = new HttpClient();

    private IStorage storage;

    public void Init(IStorage storage)
    {
        this.storage = storage;
    }

    public void CreateThenSend(string method, string url, Action<string> onSucceeded, Action<string> onFailed, Dictionary<string, string> headers = null, string jsonContent = "")
    {
        // Without onHttpError, a non-2xx answer reaches onFailed with its status and body.
        CreateThenSend(method, url, onSucceeded, onFailed, null, headers, jsonContent);
    }

    /// <summary>
    /// onSucceeded gets the body of a 2xx answer; onHttpError gets the status of any other answer (onFailed gets it
    /// when there is no onHttpError); onFailed gets the reason when no answer came.
    /// </summary>
    public void CreateThenSend(string method, string url, Action<string> onSucceeded, Action<string> onFailed, Action<int> onHttpError, Dictionary<string, string> headers = null, string jsonContent = "")
    {
        SafeDebug.Log("HttpBehaviour " + method + " " + url);

        HttpRequestMessage request;
        try
        {
            request = new HttpRequestMessage(new HttpMethod(method), url);
        }
        catch (Exception ex)
        {
            SafeDebug.LogError("HttpBehaviour: bad request " + method + " " + url + ". " + ex.Message);
            // Error is set, so Answer reports this through onFailed.
            StartCoroutine(Answer(Task.FromResult(new Response { Error = "Bad request address. " + ex.Message }), onSucceeded, onFailed, onHttpError));
            return;
        }

        // Used when the caller gives no Content-Type header.
        string contentType = "application/json";
        if (headers != null)
        {
            foreach (KeyValuePair<string, string> header in headers)
            {
                // In System.Net.Http, Content-Type is a content header, so it is kept for the body
                // instead of being added to the request.
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }
        // When there is no content, any Content-Type header given is dropped.
        if (!string.IsNullOrEmpty(jsonContent))
        {
            request.Content = new StringContent(jsonContent, Encoding.UTF8);
            // StringContent sets its own text/plain type with a charset; that type is removed so
            // only the chosen type is sent.
            request.Content.Headers.Remove("Content-Type");
            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
        }

        StartCoroutine(Answer(Send(request), onSucceeded, onFailed, onHttpError));
    }

    private static async Task<Response> Send(HttpRequestMessage request)
    {
        try
        {
            // Both the request and the response are disposed once the body has been read.
            using (request)
            using (HttpResponseMessage answer = await client.SendAsync(request))
            {
                return new Response { StatusCode = (int)answer.StatusCode, Body = await answer.Content.ReadAsStringAsync() };
            }
        }
        catch (Exception ex)
        {
            // Every exception, including a network failure, becomes an Error instead of faulting
            // the task, so sending.Result below does not throw.
            return new Response { Error = ex.Message };
        }
    }

    // Waits for the answer without blocking the frame, then calls back on the main thread.
    private IEnumerator Answer(Task<Response> sending, Action<string> onSucceeded, Action<string> onFailed, Action<int> onHttpError)
    {
        // Waits one frame at a time, so the callbacks run inside the coroutine on the main thread.
        while (!sending.IsCompleted)
        {
            yield return null;
        }

        Response response = sending.Result;
        if (response.Error != null)
        {
            SafeDebug.LogError("HttpBehaviour request failed: " + response.Error);
            onFailed(response.Error);
        }
        else if (response.StatusCode >= 200 && response.StatusCode < 300)
        {
            onSucceeded(response.Body);
        }
        else
        {
            SafeDebug.Log("HttpBehaviour request answered " + response.StatusCode + ": " + response.Body);
            if (onHttpError != null)
            {
                onHttpError(response.StatusCode);
            }
            else
            {
                onFailed("The server answered " + response.StatusCode + ". " + response.Body);
            }
        }
    }
}
