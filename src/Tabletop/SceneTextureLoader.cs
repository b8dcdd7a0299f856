/*
 * Loads textures for the map and minis as a state machine. The caller replaces its loader with
 * whatever Update returns, and each state passes the shared queues and map arguments on to the
 * next. The plain loader checks the map first when one is pending, then queued minis, and it
 * retries minis not found earlier by moving them back one at a time. Presence-check states ask an
 * asset collection whether an asset exists and then go on to a load-URL state when found, or back
 * to the plain loader when not.
 */
using System.Collections.Generic;
using ZalraDor;

namespace DraleVik {
	public class SceneTextureLoader : ISceneTextureLoader {
		protected IAssetCollections<PortraitAsset> miniatures;
		protected IAssetCollections<MapAsset> maps;
		protected ReplaceMapEventArgs mapArgs;
		protected IMeshFactory meshFactory;
		protected Queue<IMiniature> minisToLoad;
		/// <summary>
		/// Minis whose asset was not found in the collections, held for a later retry.
		/// </summary>
		protected Queue<IMiniature> minisToLoadButNotPresent;
		protected bool containsCheckIsUnderway;
		protected ISceneTextureLoader nextLoader;
		protected IStorage storage;
		protected ITabletopSetter tabletopSetter;



		public SceneTextureLoader(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory) {
			this.maps = maps;
			this.meshFactory = meshFactory;
			this.miniatures = miniatures;
			minisToLoad = new Queue<IMiniature>();
			minisToLoadButNotPresent = new Queue<IMiniature>();
			// With nextLoader set to itself, Update returns the same loader when there is nothing
			// to do.
			nextLoader = this;
			this.storage = storage;
			this.tabletopSetter = tabletopSetter;
		}

		/// <summary>
		/// Takes the existing queue instances, not copies, so every state works on the same pending
		/// minis.
		/// </summary>
		public SceneTextureLoader(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent)
		: this(miniatures, maps, storage, tabletopSetter, meshFactory) {
			this.mapArgs = mapArgs;
			this.minisToLoad = minisToLoad;
			this.minisToLoadButNotPresent = minisToLoadButNotPresent;
		}



		public bool Downloading {
			get {
				// True while any mini waits for retry or either collection reports a download.
				if (minisToLoadButNotPresent.Count > 0 || miniatures.Downloading || maps.Downloading) return true;
				return false;
			}
		}



		/// <summary>
		/// Only one branch runs per call. A pending map takes priority, then queued minis. With
		/// nothing queued, one not-found mini is moved back into the queue, so a later call checks
		/// it again. A subclass with nothing left to do returns a fresh plain loader.
		/// </summary>
		public virtual ISceneTextureLoader Update() {
			if (mapArgs != null) nextLoader = new SceneTextureLoaderCheckPresenceMap(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
			else if (minisToLoad.Count > 0) nextLoader = new SceneTextureLoaderCheckPresenceMiniature(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
			else if (minisToLoadButNotPresent.Count > 0) minisToLoad.Enqueue(minisToLoadButNotPresent.Dequeue());
			else if (GetType() != typeof(SceneTextureLoader)) nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory);
			return nextLoader;
		}

		public virtual void Add(IMiniature mini) {
			minisToLoad.Enqueue(mini);
		}

		public virtual void Clear() {
			minisToLoad.Clear();
			minisToLoadButNotPresent.Clear();
		}

		/// <summary>
		/// Dequeues until the matching Guid and drops it. The entries that came before it are then
		/// appended at the back, so they now follow the entries that came after it. The same is
		/// done for the not-found queue.
		/// </summary>
		public virtual void Remove(IMiniature mini) {
			var removedMinis = new Queue<IMiniature>();
			if (minisToLoad.Contains(mini)) {
				while (minisToLoad.Count > 0) {
					var minisLoaded = minisToLoad.Dequeue();
					if (minisLoaded.Guid.Equals(mini.Guid)) break;
					removedMinis.Enqueue(minisLoaded);
				}
				while (removedMinis.Count > 0) {
					minisToLoad.Enqueue(removedMinis.Dequeue());
				}
			}
			if (minisToLoadButNotPresent.Contains(mini)) {
				while (minisToLoadButNotPresent.Count > 0) {
					var minis = minisToLoadButNotPresent.Dequeue();
					if (minis.Guid.Equals(mini.Guid)) break;
					removedMinis.Enqueue(minis);
				}
				while (removedMinis.Count > 0) {
					minisToLoadButNotPresent.Enqueue(removedMinis.Dequeue());
				}
			}

		}

		public virtual void ReplaceMap(ReplaceMapEventArgs mapArgs) {
			this.mapArgs = mapArgs;
		}
	}

	public class SceneTextureLoaderCheckPresence : SceneTextureLoader {
		/// <summary>
		/// The value -1 means no index has been reported; any index of zero or more means the asset
		/// was found in that collection.
		/// </summary>
		protected int collectionIndex = -1;
		protected bool presenceCheckIsComplete;

		public SceneTextureLoaderCheckPresence(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent)
		: base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent) {

		}

		protected virtual void BeginCheck() {
			collectionIndex = -1;
			presenceCheckIsComplete = false;
		}

		/// <summary>
		/// Callback for BeginContains: it stores the reported index and lets Update act on the
		/// result.
		/// </summary>
		protected void OnPresenceCheckCompleted(int collectionIndex) {
			this.collectionIndex = collectionIndex;
			presenceCheckIsComplete = true;
		}
	}

	public class SceneTextureLoaderCheckPresenceMap : SceneTextureLoaderCheckPresence {
		/// <summary>
		/// Set by Clear or ReplaceMap during a check, so the result for the old map is dropped.
		/// </summary>
		private bool mapWasChanged;

		public SceneTextureLoaderCheckPresenceMap(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent)
		: base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent) {
			BeginCheck();
		}

		public override void Clear() {
			base.Clear();
			mapWasChanged = true;
		}

		public override ISceneTextureLoader Update() {
			if(presenceCheckIsComplete){
				if (!mapWasChanged) {
					if (collectionIndex >= 0) {
						// The map was found, so this moves on to fetching its load URL with the
						// found index.
						nextLoader = new SceneTextureLoaderGetLoadUrlMap(miniatures, maps, mapArgs, storage, tabletopSetter, meshFactory, minisToLoad, minisToLoadButNotPresent, collectionIndex);
					}else{
						SafeDebug.Log("Map was not found in collections.");
                        // With nothing queued, one not-found mini is moved back so it is retried.
                        if (minisToLoad.Count == 0 && minisToLoadButNotPresent.Count > 0) {
                            minisToLoad.Enqueue(minisToLoadButNotPresent.Dequeue());
                        }


                        nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
					}
				}else{
					// Returns to the plain loader, whose next Update starts a new check with the
					// replaced map arguments.
					nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
				}
			}
			return nextLoader;
		}

		public override void ReplaceMap(ReplaceMapEventArgs mapArgs) {
            SafeDebug.Log("SceneTextureLoaderCheckPresenceMap.ReplaceMap()");
			base.ReplaceMap(mapArgs);
			mapWasChanged = true;
		}

		protected override void BeginCheck() {
			base.BeginCheck();
			// Needs mapArgs to be set; the plain loader creates this state only when it is.
			maps.BeginContains(mapArgs.AssetID, OnPresenceCheckCompleted);
		}
	}

	public class SceneTextureLoaderCheckPresenceMiniature : SceneTextureLoaderCheckPresence {
		private IMiniature miniBeingChecked;

		public SceneTextureLoaderCheckPresenceMiniature(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent)
		: base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent) {
			BeginCheck();
		}

		public override void Clear() {
			base.Clear();
			miniBeingChecked = null;
		}

		public override ISceneTextureLoader Update() {
			if (presenceCheckIsComplete) {
				// The mini is null after Clear or after it was removed during the check; either
				// way this returns to the plain loader.
				if (miniBeingChecked != null) {
					if (collectionIndex >= 0) {
						// Groups the checked mini with every queued mini of the same asset, so one
						// URL fetch serves them all. For example, checking X(asset 1) with a queue
						// of [A(1), B(2), C(1)] gives [X, A, C], and the queue becomes [B].
						var collectIndexMiniatureList = new List<IMiniature>();
						var minisToLoadExceptForIndex = new Queue<IMiniature>();
						collectIndexMiniatureList.Add(miniBeingChecked);
						foreach (var mini in minisToLoad) {
							if (mini.AssetID == miniBeingChecked.AssetID) {
								collectIndexMiniatureList.Add(mini);
							} else {
								minisToLoadExceptForIndex.Enqueue(mini);
							}
						}
						minisToLoad = minisToLoadExceptForIndex;
						SafeDebug.Log("Presence check complete, found with collection index: " + collectionIndex);
						nextLoader = new SceneTextureLoaderGetLoadUrlMiniature(miniatures, maps, mapArgs, storage, tabletopSetter, meshFactory, minisToLoad, minisToLoadButNotPresent, collectIndexMiniatureList, collectionIndex);
					} else {
						SafeDebug.Log("Presence check complete, not found in collections.");
                        // The mini is kept for a later retry instead of being dropped.
                        minisToLoadButNotPresent.Enqueue(miniBeingChecked);
                        nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
					}
				} else {
					SafeDebug.Log("Presence check complete, mini was null.");
					nextLoader = new SceneTextureLoader(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent);
				}
			}
			return nextLoader;
		}

		public override void Remove(IMiniature mini) {
			SafeDebug.Log(SafeDebug.eRichTextColour.normal, "SceneTextureLoaderCheckPresenceMiniature.Remove()");
			base.Remove(mini);
			if (miniBeingChecked != null && mini.Guid.Equals(miniBeingChecked.Guid)) {
				SafeDebug.Log("miniBeingChecked was set to null because it is being removed.");
				miniBeingChecked = null;
			}
		}

		protected override void BeginCheck() {
			base.BeginCheck();
			// Dequeue needs a non-empty queue; the plain loader creates this state only when
			// minisToLoad has items.
			miniBeingChecked = minisToLoad.Dequeue();
			miniatures.BeginContains(miniBeingChecked.AssetID, OnPresenceCheckCompleted);
		}
	}

	public class SceneTextureLoaderGetLoadUrl : SceneTextureLoader {
		protected bool gettingLoadUrl;
		protected string loadUrl = string.Empty;

		public SceneTextureLoaderGetLoadUrl(IAssetCollections<PortraitAsset> miniatures, IAssetCollections<MapAsset> maps, IStorage storage, ITabletopSetter tabletopSetter, IMeshFactory meshFactory, ReplaceMapEventArgs mapArgs, Queue<IMiniature> minisToLoad, Queue<IMiniature> minisToLoadButNotPresent)
		: base(miniatures, maps, storage, tabletopSetter, meshFactory, mapArgs, minisToLoad, minisToLoadButNotPresent) {
			// Starts as pending; either callback clears it. On failure the URL stays empty.
			gettingLoadUrl = true;
		}

		protected virtual void OnGetLoadUrlSucceeded(string loadUrl) {
			gettingLoadUrl = false;
			this.loadUrl = loadUrl;
		}


		protected virtual void OnGetLoadUrlFailed(string errorDescription) {
			gettingLoadUrl = false;
		}
	}
}
