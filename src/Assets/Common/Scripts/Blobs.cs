/*
 * Obtains a SAS URL for a named blob in a container by inserting a request row into a
 * mobile-service table. BeginGetSasUrl stores the callers' callbacks, builds a BlobsTableItem and
 * an escaped query string, and hands them to the base class's BeginInsert with EndGetSasUrl as the
 * success handler. EndGetSasUrl parses the reply with MiniJSON and passes the "sasUrl" string on,
 * or reports failure. BlobTableDescriptor and BlobTableRequestState are fixed holders that pair a
 * container name with a TextureInBlobTable, and a web request with such a descriptor.
 * BlobsTableItem turns the blob and container names to and from JSON.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Net;
using TorvaTia;

namespace DraleVik
{
    /// <summary>
    /// Pairs a container name with the TextureInBlobTable stored in it. Both values are set once in
    /// the constructor and exposed read-only.
    /// </summary>
    public class BlobTableDescriptor
    {
        private TextureInBlobTable table;
        private string containerName = string.Empty;


        public BlobTableDescriptor(string containerName, TextureInBlobTable table)
        {
            this.containerName = containerName;
            this.table = table;
        }

        public string ContainerName
        {
            get
            {
                return containerName;
            }
        }

        public TextureInBlobTable Table
        {
            get
            {
                return table;
            }
        }
    }

    /// <summary>
    /// Bundles an HttpWebRequest with the blob table descriptor it targets. Both are fixed at
    /// construction.
    /// </summary>
    public class BlobTableRequestState
    {
        private HttpWebRequest request;
        private BlobTableDescriptor blobTableDescriptor;


        public BlobTableRequestState(HttpWebRequest request, BlobTableDescriptor descriptor)
        {
            this.request = request;
            blobTableDescriptor = descriptor;
        }

        public HttpWebRequest Request
        {
            get
            {
                return request;
            }
        }

        public BlobTableDescriptor BlobTableDescriptor
        {
            get
            {
                return blobTableDescriptor;
            }
        }
    }

    /// <summary>
    /// The base table name is taken from a freshly built BlobsTableItem, so
    /// BlobsTableItem.TableName is the single place that defines it.
    /// </summary>
    public class BlobsTable : MobileServiceTable, IBlobsTable
    {
        public BlobsTable(IMobileServiceClient client, ZalraDor.ILogger logger)
            : base(new BlobsTableItem().TableName, client, logger)
        {
        }

        /// <summary>
        /// The callbacks go into instance fields, so only the most recent caller's pair is kept.
        /// One SAS request should be outstanding per table object. The failure callback is also
        /// passed straight to BeginInsert for errors raised there.
        /// </summary>
        public void BeginGetSasUrl(string blobName, string containerName, Action<string> onSucceeded, Action<string> onFailed)
        {
            ZalraDor.SafeDebug.Log("BeginGetSasUrl()");

            this.onSucceeded = onSucceeded;
            this.onFailed = onFailed;
            var item = new BlobsTableItem(blobName, containerName);
            // Each value is escaped with Uri.EscapeDataString. For example, a blob name "a b.png"
            // is sent as "a%20b.png", so spaces and '&' cannot break the query.
            var url = "blobName=" + Uri.EscapeDataString(blobName) +
                "&containerName=" + Uri.EscapeDataString(containerName);
            BeginInsert(item, url, EndGetSasUrl, onFailed);
        }

        /// <summary>
        /// There are three failure routes, each reported through onFailed: the reply is not a JSON
        /// object, it has no "sasUrl" key, or the value cannot be cast to string.
        /// </summary>
        private void EndGetSasUrl(string response)
        {
            ZalraDor.SafeDebug.Log("EndGetSasUrl() with " + response);
            var jsonDeserialized = MiniJSON.Json.Deserialize(response);

            if (jsonDeserialized is Dictionary<string, object>)
            {
                var dict = (Dictionary<string, object>)jsonDeserialized;

                object value;

                if (dict.TryGetValue(ParameterNameSasUrl, out value))
                {
                    try
                    {
                        // A JSON null casts to a null string without throwing, so in that case
                        // onSucceeded receives null rather than onFailed being called.
                        var imageUrl = (string)value;
                        onSucceeded.Invoke(imageUrl);
                    }
                    catch (InvalidCastException)
                    {
                        ZalraDor.SafeDebug.LogError("Invalid cast when getting image URL.");
                        onFailed.Invoke("Invalid cast when getting image URL.");
                    }
                }
                else
                {
                    ZalraDor.SafeDebug.LogError("Image URL not found.");
                    onFailed.Invoke("Image URL not found.");
                }
            }
            else
            {
                ZalraDor.SafeDebug.LogError("Image URL not found.");
                onFailed.Invoke("Image URL not found.");
            }
        }

        // The table is only asked for SAS URLs, so it keeps no rows.
        public override void Clear()
        {
        }

        /// <summary>
        /// Checks that every entry is a JSON object that BlobsTableItem accepts. The built items
        /// are then discarded, which matches Clear keeping no rows. It returns false at the first
        /// non-object entry and true for an empty list. BlobsTableItem.Deserialize always returns
        /// true, so only a non-object entry can fail.
        /// </summary>
        protected override bool Deserialize(List<object> jsonList)
        {
            foreach (var obj in jsonList)
            {
                var item = new BlobsTableItem();
                item.Init(logger);
                if (!(obj is Dictionary<string, object>) || !item.Deserialize((Dictionary<string, object>)obj))
                {
                    return false;
                }
            }
            return true;
        }

        private const string ParameterNameSasUrl = "sasUrl";

        private Action<string> onSucceeded;
        private Action<string> onFailed;
    }

    /// <summary>
    /// The row sent to the blobs table. It carries only the blob and container names and has no
    /// real id.
    /// </summary>
    public class BlobsTableItem : IMobileServiceTableItem
    {
        public BlobsTableItem()
            : this(string.Empty, string.Empty)
        {
        }

        public BlobsTableItem(string blobName, string containerName)
        {
            this.blobName = blobName;
            this.containerName = containerName;
            logger = null;
        }

        /// <summary>
        /// Every item reports id 0. TableName is the value BlobsTable passes to its base
        /// constructor.
        /// </summary>
        public long ItemID { get { return 0; } }
        public string TableName { get { return "blobBlobs"; } }

        public void Init(ZalraDor.ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Missing or non-string fields leave the current values untouched, so a partial object
        /// still succeeds. The method always returns true.
        /// </summary>
        public bool Deserialize(Dictionary<string, object> jsonDict)
        {
            object value;
            if (jsonDict.TryGetValue(ParameterNameBlobName, out value) && value is string)
            {
                blobName = (string)value;
            }
            if (jsonDict.TryGetValue(ParameterNameContainerName, out value) && value is string)
            {
                containerName = (string)value;
            }
            return true;
        }

        /// <summary>
        /// No change tracking exists, so the dirty form is the full form with both fields.
        /// </summary>
        public string SerializeDirty()
        {
            return Serialize();
        }

        /// <summary>
        /// Builds a two-key object. For example, blob "b" in container "c" serializes to
        /// {"blobName":"b","containerName":"c"}.
        /// </summary>
        public string Serialize()
        {
            var jsonDict = new Dictionary<string, object>();
            jsonDict.Add(ParameterNameBlobName, blobName);
            jsonDict.Add(ParameterNameContainerName, containerName);
            var jsonString = Json.Serialize(jsonDict);
            return jsonString;
        }

        public const string ParameterNameBlobName = "blobName";
        public const string ParameterNameContainerName = "containerName";
        private string blobName;
        private string containerName;
        private ZalraDor.ILogger logger;
    }
}
