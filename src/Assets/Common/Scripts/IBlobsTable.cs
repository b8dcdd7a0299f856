using System;

/// <summary>
/// The blobs table of the mobile service: hands out signed (SAS) addresses of the blob storage.
/// </summary>
public interface IBlobsTable
{
    void BeginGetSasUrl(string blobName, string containerName, Action<string> onSucceeded, Action<string> onFailed);
}
