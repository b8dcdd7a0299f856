/*
 * Sends an HTTP request in one call and reports the response text or a failure message.
 */
using System.Collections.Generic;

namespace ZalraDor
{
    public interface IHttp
    {
        void CreateThenSend(string method, string url, System.Action<string> onSucceeded, System.Action<string> onFailed, Dictionary<string, string> headers = null, string jsonContent = "");
        /// <summary>
        /// Adds an onHttpError callback that takes an int status; headers default to null and the
        /// JSON body to an empty string.
        /// </summary>
        void CreateThenSend(string method, string url, System.Action<string> onSucceeded, System.Action<string> onFailed, System.Action<int> onHttpError, Dictionary<string, string> headers = null, string jsonContent = "");
    }
}
