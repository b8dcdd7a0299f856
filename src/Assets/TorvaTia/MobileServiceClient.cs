using System;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// The client of one mobile service: its address and application key, the signed-in user,
    /// the HTTP client that sends the requests, and its tables.
    /// </summary>
    public class MobileServiceClient : IMobileServiceClient
    {
        /// <param name="applicationUrl">The service's address (a setting).</param>
        public MobileServiceClient(string applicationUrl, string applicationKey, IAzureMobileServicesLogIn azureLogIn, IHttp http, IMainThreadTasks mainThreadTasks)
        {
            ApplicationUri = new Uri(applicationUrl.TrimEnd('/') + "/");
            ApplicationKey = applicationKey ?? string.Empty;
            CurrentUser = null;

            this.mainThreadTasks = mainThreadTasks;

            var httpClient = new MobileServiceHttpClient(azureLogIn, http, mainThreadTasks);
            HttpClient = httpClient;
            httpClient.Init(this);
        }

        public string ApplicationKey { get; private set; }
        public Uri ApplicationUri { get; private set; }
        public IMobileServiceUser CurrentUser { get; set; }
        public IMobileServiceHttpClient HttpClient { get; private set; }

        public IMobileServiceAssetTable<T> GetAssetTable<T>(ILogger logger) where T : IAssetTableItem, new()
        {
            return new MobileServiceAssetTable<T>(new T().TableName, this, mainThreadTasks, logger);
        }

        public IMobileServiceTable GetTable<T>(ILogger logger) where T : IMobileServiceTableItem, new()
        {
            return new MobileServiceTableGeneric<T>(new T().TableName, this, mainThreadTasks, logger);
        }

        private IMainThreadTasks mainThreadTasks;
    }
}
