/*
 * Keeps user-created items in an in-memory list, loads that list from and saves it to a JSON file
 * under the application's persistent data path, and saves each new item's two thumbnails and data
 * before adding it. Reading, serializing and storage run off the calling thread, and results that
 * touch the list, and most caller callbacks, are posted to mainThreadQueue. Subclasses supply the
 * item factory and the public load and save entry points, which can pass a kind name to the
 * protected helpers. Saving one item ends by rewriting the whole collection file.
 */
using System;
using System.Collections.Generic;

namespace ZalraDor
{
    /// <summary>
    /// A user-saved collection of thumbnailed items.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ThumbnailedItemUserCollection<T> : ThumbnailedItemCollection<T>, IThumbnailedItemUserCollection<T>
        where T : IThumbnailedItemUser   // constrains T to implement the IThumbnailedItemUser interface 
    {
        /// <summary>
        /// Only these items are counted or looked up here; the base is built with capacity 0 and
        /// itemCapacity sizes this list instead.
        /// </summary>
        protected List<T> userItems;

        public ThumbnailedItemUserCollection(int itemCapacity, IApplicationWrapper application, IJSONHelper jsonHelper, IMainThreadTasksQueue mainThreadQueue, IStorage storage)
            : base(0, application, jsonHelper, mainThreadQueue, storage)
        {
            this.userItems = new List<T>(itemCapacity);
        }

        public override int ItemCount { get { return userItems.Count; } }

        public override void InitAsync()
        {
            base.InitAsync();
            SafeDebug.Log("ThumbnailedItemUserCollection.InitAsync()");
            // The outcome callbacks are empty, so InitAsync's caller learns nothing of load
            // success or failure; loaded items arrive later on the main thread together with
            // Changed().
            this.LoadUserItemsAsync(this.jsonHelper, () => { }, (string errorDescription) => { });
        }

        public override void AddItem(T item)
        {
            SafeDebug.Log("ThumbnailedItemUserCollection<>.AddItem()");
            userItems.Add(item);
            // Adding only changes memory; persisting needs a SaveUserItemsAsync call, as
            // SaveUserItemAsync makes afterwards.
            Changed();
        }

        public void AddFolder(IThumbnailedItemUserCollection<T> collection) { base.AddFolder(collection); }

        /// <summary>
        /// Returns true only when the base yields a folder that is also a user collection; any
        /// other folder gives null and false.
        /// </summary>
        public bool TryGetFolder(int index, out IThumbnailedItemUserCollection<T> collection) { IThumbnailedItemCollection<T> folder; base.TryGetFolder(index, out folder); collection = folder as IThumbnailedItemUserCollection<T>; return collection != null; }

        public abstract void LoadUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed);

        /// <summary>
        /// Helper method used by subclasses, which take this.jsonHelper, this.MainThreadQueue, storage etc. for granted
        /// </summary>
        protected void LoadUserItemsAsync(string kindName, IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed)
        {
            // The path is built on the calling thread; the read starts on a thread-pool thread,
            // and each outcome is posted to mainThreadQueue before touching userItems or the
            // caller's callbacks.
            string savePath = this.GetSavePath(kindName);
            SafeDebug.Log(SafeDebug.eRichTextColour.normal, "ThumbnailedItemUserCollection.LoadUserItemsAsync()");

            // Do the actual loading on a different thread
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(
                (object stateNotUsed) =>
                {
                    // start the loading on a different thread:
                    storage.ReadTextAsync(savePath,
                        (string text) =>
                        { // loaded text string
                            // Anything but a JSON array fails; an empty array succeeds and adds
                            // nothing.
                            object deserialized = MiniJSON.Json.Deserialize(text);
                            bool deserializerSucceeded = deserialized is List<object>;
                            if (deserializerSucceeded)
                            {
                                List<T> loadedItems = new List<T>();
                                foreach (object jsonItem in (List<object>)deserialized)
                                {
                                    // After the first entry that fails, later entries are skipped,
                                    // but entries parsed before it are still added below and
                                    // onFailed follows.
                                    if (deserializerSucceeded)
                                    {
                                        // A fresh instance per entry, filled in place by its
                                        // TryDeserialize.
                                        T item = this.CreateItemForDeserializationInTo();
                                        // TryDeserialize gets the jsonHelper passed to this
                                        // method, not this.jsonHelper.
                                        deserializerSucceeded = item.TryDeserialize(jsonItem, jsonHelper);
                                        if (deserializerSucceeded)
                                        {
                                            loadedItems.Add(item);
                                        }
                                    }
                                }
                                // Enqueued ahead of the completion callback below, so with
                                // in-order processing the list is updated before onComplete or
                                // onFailed runs.
                                mainThreadQueue.Enqueue(() =>
                                {
                                    this.userItems.AddRange(loadedItems);
                                    Changed();
                                });
                            }

                            if (deserializerSucceeded)
                            {
                                mainThreadQueue.Enqueue(() =>
                                {
                                    onComplete(); // success, onto next step
                                });
                            }
                            else
                            {
                                mainThreadQueue.Enqueue(() =>
                                {
                                    onFailed("Failed to deserialize collection data."); // failure
                                });
                            }
                        },
                        (string errorDescription) =>
                        {
                            // Read errors add nothing and reach onFailed with this prefix on the
                            // main thread.
                            string fullError = "Failed to load collection data. " + errorDescription;
                            mainThreadQueue.Enqueue(() =>
                            {
                                onFailed(fullError);
                            });
                        });
                }));
        }

        /// <summary>
        /// Called once per JSON entry during load to get a blank item to deserialize into.
        /// </summary>
        protected abstract T CreateItemForDeserializationInTo();

        /// <summary>
        /// Helper method used by subclasses, which take this.jsonHelper, this.MainThreadQueue, storage etc. for granted
        /// </summary>
        protected string GetSavePath(string kindName)
        {           
            // E.g. kindName "Media VT" gives PersistentDataPath + "/Media VT.json"; load and save
            // use the same path, so a kind name must stay stable.
            string savePath = this.application.PersistentDataPath + "/" + kindName + ".json";
            return savePath;
        }

        /// <summary>
        /// Removes one item from the collection and deletes its files.
        /// </summary>
        /// <param name="assetID">Item to delete. Doesn't have to be in collection: if not, just does nothing and calls the onComplete.</param>
        /// <param name="onComplete"></param>
        public void RemoveUserItemAsync(Guid assetID, Action onComplete)
        {
            SafeDebug.Log("ThumbnailedItemUserCollection.RemoveUserItemAsync()");
            T item;
            // Not found means no files are touched and onComplete runs at once, on the calling
            // thread.
            if (this.TryGetItem(assetID, out item))
            {
                // Remove from the in-memory collection
                int index = this.userItems.FindIndex((T listItem) => { return listItem.AssetID.Equals(assetID); });
                if (index >= 0)
                {
                    this.userItems.RemoveAt(index);
                }

                // onComplete waits only for the file deletion; the collection file is not
                // rewritten here, so the removal persists only after a later SaveUserItemsAsync.
                item.DeleteFilesAsync(onComplete);

                // Fires right after the in-memory removal, without waiting for the files.
                this.Changed();
            }
            else
            {
                // nothing to do, item is not in our collection
                onComplete();
            }
        }

        public void SaveUserItemAsync
            (
                T item,
                UnityEngine.Texture2D thumbnail,
                object jsonableBigData,
                IJSONHelper jsonHelper,
                Action onSucceeded,
                Action<string> onFailed
            )
        {
            // map to smaller thumbnail size
            int sizeFromWidth = thumbnail.width;
            // GraphicsUtil picks a mip level from the source width and the 128 target; that
            // level's pixels fill the new 128 by 128 texture.
            int mipMapLevel = GraphicsUtil.MipMapLevelForSize( sizeFromWidth, 128 );
            UnityEngine.Texture2D thumbnailSmall = new UnityEngine.Texture2D(128, 128);
            thumbnailSmall.SetPixels(thumbnail.GetPixels(mipMapLevel));

            // The full-size thumbnail goes to the Medium256 path unchanged; only the Small128 path
            // gets the mip copy.
            string savePathBig = item.GetThumbnailSavePath(eThumbnailSize.Medium256);
            string savePathSmall = item.GetThumbnailSavePath(eThumbnailSize.Small128);

            SafeDebug.Log("Saving thumbnail to: " + savePathBig + " and " + savePathSmall);

            // save the big one
            storage.SaveTextureAsync
                (thumbnail,
                savePathBig,
                () => { // done
                    // save the small one
                    storage.SaveTextureAsync
                    (thumbnailSmall,
                    savePathSmall,
                    () => { // done
                        // save the big data
                        item.SaveBigJsonDataAsync
                          (
                            jsonableBigData,
                            () =>
                            {
                                // finish by saving the final json, and calling onSucceeded
                                SafeDebug.Log("ThumbnailedItemUserCollection.SaveUserItemAsync() Finished Saving textures and data for ThumbnailedItemUser. Queueing AddItem on main thread.");
                                // Only after both textures and the big data are saved is the item
                                // added, on the main thread, and then the whole list is rewritten
                                // to the collection file.
                                this.mainThreadQueue.Enqueue(() =>
                                    {
                                        SafeDebug.Log("ThumbnailedItemUserCollection.SaveUserItemAsync() Running AddItem on main thread.");
                                        this.AddItem(item);

                                        // create a big string of all the items' JSON data:
                                        this.SaveUserItemsAsync(
                                            jsonHelper,
                                            onSucceeded,
                                            onFailed);
                                    });
                            },
                            (String errorDescription) => {
                                mainThreadQueue.Enqueue(() =>
                                {
                                    SafeDebug.LogError("Failed to save data for item. " + errorDescription);
                                    // Data-save failures are posted to the main thread, whereas
                                    // the two thumbnail failures below call onFailed directly from
                                    // the storage callback.
                                    onFailed("Failed to save data for item. " + errorDescription);
                                });
                                
                            }
                        );
                    },
                    (String error) =>
                    {
                        // No main-thread hop here; onFailed runs wherever the storage callback
                        // runs, and nothing was added to the list.
                        SafeDebug.LogError("Save of small thumbnail failed: " + error);
                        onFailed("Failed to save item. Save of small thumbnail failed. " + error);
                    });

                },
                (String errorDescription) =>
                {
                    SafeDebug.LogError("Save of thumbnail failed: " + errorDescription);
                    // The first failure stops the chain: the small thumbnail and the data are
                    // never saved.
                    onFailed("Failed to save item. Save of thumbnail failed. " + errorDescription);
                });
        }

        /// <summary>
        /// Subclass entry point; it can call the protected overload with its kind name.
        /// </summary>
        public abstract void SaveUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed);

        /// <summary>
        /// Helper method used by subclasses, which take this.jsonHelper, this.MainThreadQueue, storage etc. for granted
        /// </summary>
        /// <param name="kindName">E.g. "Media VT"</param>
        protected void SaveUserItemsAsync(string kindName, IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed)
        {
            // create a big string of all the items' JSON data:
            String savePath = this.GetSavePath(kindName);
            // Copied on the calling thread so the worker serializes a fixed list while userItems
            // may keep changing.
            List<T> itemsSnapshot = new List<T>(this.userItems);

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(
                (object stateNotUsed) =>
                {
                    // start the save on a different thread:

                    // Add our item data to list as JSON:
                    List<object> listsJSON = new List<object>(itemsSnapshot.Count);
                    foreach (T item in itemsSnapshot)
                    {
                        // Each item supplies its own JSONable object; the result is one JSON
                        // array, the shape LoadUserItemsAsync requires.
                        listsJSON.Add(item.JSONable(jsonHelper));
                    }

                    // Serialize entire list to one big string:
                    String json = MiniJSON.Json.Serialize(listsJSON);
                    SafeDebug.Log("ThumbnailedItemUserCollection.SaveUserItemsAsync() got json, about to save.");
                    // save the big string as a new file
                    storage.SaveTextAsync(json, savePath,
                        () =>
                        {
                            // succeess - raise onSucceed:
                            this.mainThreadQueue.Enqueue(() =>
                            {
                                // Both outcomes are posted to mainThreadQueue before reaching the
                                // caller.
                                onComplete();
                            });
                        },
                        (String errorDescription) =>
                        { // failed - raise onFailed:
                            String fullError = "Save of collection failed. " + errorDescription;

                            this.mainThreadQueue.Enqueue(() =>
                            {
                                onFailed(fullError);
                            });
                        });
                })
            );
        }

        /// <summary>
        /// item will be default if not found.
        /// </summary>
        /// <param name="assetID">ID of the item.</param>
        /// <param name="item">Will be default if not found.</param>
        public override bool TryGetItem(Guid assetID, out T item)
        {
            // Linear search by AssetID; the first match wins if IDs repeat.
            int index = this.userItems.FindIndex((T listItem) => { return listItem.AssetID == assetID; });
            if (index >= 0)
            {
                item = this.userItems[index];
                return true;
            }

            // default(T) is null when T is a reference type.
            item = default(T);
            return false;
        }

        public override bool TryGetItem(int index, out IThumbnailedItem item)
        {
            // Position lookup over userItems only; negative or too-large indices return false.
            if (index >= 0 && index < this.userItems.Count)
            {
                item = this.userItems[index];
                return true;
            }

            item = default(T);
            return false;
        }
    }
}
