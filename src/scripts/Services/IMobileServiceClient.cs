/*
 * Service client holding the application key, the service URI, the current user and an HTTP
 * client, and handing out typed tables. GetAssetTable returns the active/deleted asset API for
 * IAssetTableItem types, and GetTable returns the plain table for any IMobileServiceTableItem.
 */
using System;
using ZalraDor;

namespace TorvaTia
{
    public interface IMobileServiceClient
    {
        string ApplicationKey { get; }
        Uri ApplicationUri { get; }
        IMobileServiceUser CurrentUser { get; set; }
        IMobileServiceHttpClient HttpClient { get; }
        IMobileServiceAssetTable<T> GetAssetTable<T>(ILogger logger) where T : IAssetTableItem, new();
        IMobileServiceTable GetTable<T>(ILogger logger) where T : IMobileServiceTableItem, new();
    }
}
