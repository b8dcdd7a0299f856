/*
 * Holds the services, tables, serial task queue and callback slots that Azure mobile-service
 * operations share. The constructor stores the injected dependencies and creates its own
 * SerialTaskQueue. The anyone's-texture id and container name start empty, and the four
 * TextureInBlobTable properties start null; each has a public setter for later assignment.
 * AppUserID is read from the users table's cached rows. The callback fields are public and have no
 * defaults, so the caller chooses which ones a given operation fills.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using TorvaTia;

public class AzureMobileServicesState
{
    /// <summary>
    /// Only the users, app users, anyone's and blobs tables come from the caller. UserMapsTable and
    /// UserMiniaturesTable are not assigned here, so they keep their default null until set.
    /// </summary>
    public AzureMobileServicesState(IAzureMobileServicesBehaviour amsb, IMobileServiceAssetTable<UserMapsItem> anyonesMapsTable, IMobileServiceAssetTable<UserMiniaturesItem> anyonesMiniaturesTable, IMobileServiceStringIDTable<AppUsersItem> appUsersTable, IBlobsTable blobsTable, ZalraDor.ILogger logger, IMobileServiceClient msClient, DraleVik.IMobileServiceTableManager tableManager, ITextureTasks textureTasks, IMobileServiceStringIDTable<UsersItem> usersTable)
    {
        Azure = amsb;
        MSClient = msClient;
        AnyonesTextureAssetID = Guid.Empty;
        AnyonesTextureContainerName = string.Empty;
        AnyonesMapsTable = anyonesMapsTable;
        AnyonesMiniaturesTable = anyonesMiniaturesTable;
        AppUsersTable = appUsersTable;
        BlobsTable = blobsTable;
        Logger = logger;
        TableManager = tableManager;
        // Each state object gets its own queue. The name passed in labels it.
        Tasks = new DraleVik.SerialTaskQueue("AzureMobileServicesState");
        TextureTasks = textureTasks;
        UsersTable = usersTable;
        // These blob-backed texture and thumbnail tables stay null until a caller assigns them
        // through their public setters.
        UserTexturesSmallTable = null;
        UserTexturesMediumTable = null;
        UserThumbnailsSmallTable = null;
        UserThumbnailsMediumTable = null;
    }

    public IAzureMobileServicesBehaviour Azure { get; private set; }
    public DraleVik.SerialTaskQueue Tasks { get; private set; }

    public Guid AnyonesTextureAssetID { get; set; }
    public string AnyonesTextureContainerName { get; set; }
    public IMobileServiceAssetTable<UserMapsItem> AnyonesMapsTable { get; private set; }
    public IMobileServiceAssetTable<UserMiniaturesItem> AnyonesMiniaturesTable { get; private set; }

    /// <summary>
    /// Returns the AppUserID of the first cached users row, or null when no rows are cached. With
    /// several rows, the result is whichever row the values collection enumerates first.
    /// </summary>
    public string AppUserID
    {
        get
        {
            if (UsersTable.items.Count > 0)
            {
                var list = UsersTable.items.Values;

                // The values collection has no indexer, so it is copied into an array sized to its
                // count to reach element 0.
                UsersItem[] it = new UsersItem[list.Count];
                list.CopyTo(it, 0);

                return it[0].AppUserID;
            }

            return null;
        }
    }

    public IMobileServiceStringIDTable<AppUsersItem> AppUsersTable { get; private set; }
    public IBlobsTable BlobsTable { get; private set; }

    public ZalraDor.ILogger Logger { get; private set; }
    public IMobileServiceClient MSClient { get; private set; }
    public DraleVik.IMobileServiceTableManager TableManager { get; private set; }
    public ITextureTasks TextureTasks { get; private set; }
    public IMobileServiceAssetTable<UserMapsItem> UserMapsTable { get; set; }
    public IMobileServiceAssetTable<UserMiniaturesItem> UserMiniaturesTable { get; set; }

    public IMobileServiceStringIDTable<UsersItem> UsersTable { get; private set; }
    public DraleVik.TextureInBlobTable UserTexturesSmallTable { get; set; }
    public DraleVik.TextureInBlobTable UserTexturesMediumTable { get; set; }
    public DraleVik.TextureInBlobTable UserThumbnailsSmallTable { get; set; }
    public DraleVik.TextureInBlobTable UserThumbnailsMediumTable { get; set; }


    /// <summary>
    /// Plain public delegate fields with no null checks in this class. Whoever runs an operation
    /// sets the ones it will invoke.
    /// </summary>
    public System.Action OnOperationCancelledAction;
    public System.Action OnOperationNotFoundAction;
    public System.Action OnOperationSucceededAction;
    public System.Action<TorvaTia.AppUsersItem> OnOperationSucceededActionAppUser;
    public System.Action<int> OnOperationSucceededActionInt;
    public System.Action<Dictionary<string, object>> OnOperationSucceededActionJsonDict;
    public System.Action<List<object>> OnOperationSucceededActionList;
    public System.Action<string> OnOperationSucceededActionString;
    public System.Action<string> OnOperationFailedActionString;

    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string DownloadDestinationPath = string.Empty;
}
