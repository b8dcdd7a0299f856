/*
 * HTTP layer for the service client: Init takes the owning IMobileServiceClient. Requests, blob
 * downloads to a destination path and blob uploads from a file name report back through callbacks,
 * and ShortTermHttp exposes a separate IHttp.
 */
using System;
using ZalraDor;

namespace TorvaTia
{
    public interface IMobileServiceHttpClient
    {
        IHttp ShortTermHttp { get; }
        void Init(IMobileServiceClient msClient);
        void BeginDownloadBlob(string url, string destinationPath, Action onSucceeded, Action<string> onFailed);
        void BeginRequest(string httpMethod, string uriString, string content, Action<string> onSucceeded, Action<string> onFailed);
        void BeginUploadBlob(string fileName, string destinationUrl, Action<string> onSucceeded, Action<string> onFailed);
    }
}
