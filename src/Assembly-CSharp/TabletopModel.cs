/*
 * Keeps the tabletop scene's state: the miniatures, indexed both by Guid and by view ID, the
 * current map arguments, and the map texture on eight materials from the material factory. A map
 * change first stores the new arguments and then pushes texture, scale and offset to every
 * material variant. Miniature calls keep the two dictionaries in step and destroy a miniature's
 * whole root GameObject on removal. Saving builds a serializable snapshot on the calling thread
 * and then turns it into XML, either there or on the thread pool. In the thread-pool case the
 * string is handed back through the main-thread task queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using UnityEngine;
using TorvaTia;
using ZalraDor;

// Model (MVC) responsible for managing a Tabletop game.
public class TabletopModel : ITabletop
{
	private const float PlaneScaleFactor = 0.1f;

	private const string GridTexBumpName = "_BumpMap";

	private const string GridTexDecalName = "_DecalTex";

	/// <summary>
	/// Shader texture property that receives the grid scale and offset in SetUpGridForMap.
	/// </summary>
	private const string MainTextureName = "_MainTex";


	public bool IsTopDownView { get; private set; }

	/// <summary>
	/// Guid.Empty, the same value used as the AssetID of the empty map arguments and as the marker
	/// for miniatures not yet ready to serialize.
	/// </summary>
	public static Guid IDNotFound { get { return Guid.Empty; } }

	public bool IsClear { get; set; }

	public IFogOfWarTree FogOfWarTree { get; private set; }

	public ReplaceMapEventArgs MapArgs { get { return mapArgs; } }

	/// <summary>
	/// Builds a new list on each call, so callers may change it without touching the model. The
	/// foreach casts every stored value to MiniatureBehaviour, so each value must be one.
	/// </summary>
	public List<IMiniature> Miniatures {
		get {
			List<IMiniature> botherMadeEasierByOnlyCopyingWithInterfaceType = new List<IMiniature> ();
			foreach (MiniatureBehaviour mini in minis.Values) {
				botherMadeEasierByOnlyCopyingWithInterfaceType.Add (mini);
			}
			return botherMadeEasierByOnlyCopyingWithInterfaceType;
		}
	}
	
	/// <summary>
	/// Main index of the miniatures by Guid; AddMiniature, RemoveMiniature and ClearMiniatures keep
	/// it in step with miniViewIDs.
	/// </summary>
	private Dictionary<Guid, IMiniature> minis;

	/// <summary>
	/// The same miniatures keyed by PhotonViewID, for lookups by view ID.
	/// </summary>
	private Dictionary<int, IMiniature> miniViewIDs;

	private ReplaceMapEventArgs mapArgs;

	/// <summary>
	/// Receives the delegate that returns the XML string after background serialization.
	/// </summary>
	private IMainThreadTasks mainThreadTasks;

	private IMaterialFactory materials;

	private bool showGrid;
	
	public TabletopModel(IFogOfWarTree fogOfWarTree, IMainThreadTasks mainThreadTasks, IMaterialFactory materialFactory) {
        SafeDebug.Log("TabletopModel.TabletopModel()");
        this.FogOfWarTree = fogOfWarTree;
		this.mainThreadTasks = mainThreadTasks;

		this.minis = new Dictionary<Guid, IMiniature> ();
		this.miniViewIDs = new Dictionary<int, IMiniature> ();

		IsClear = true;
		IsTopDownView = false;

        SafeDebug.Log("TabletopModel.TabletopModel() 1");
        SafeDebug.Log("TabletopModel.TabletopModel() 2");

        // Empty map arguments: no asset, zero offset, size 1 and an empty name; ClearMap restores
        // the same values.
        this.mapArgs = new ReplaceMapEventArgs (Guid.Empty, Vector2.zero, 1.0f, string.Empty);

		this.materials = materialFactory;
	}
	
	public void ClearMap() {
		SafeDebug.Log("TabletopModel.ClearMap()");
        this.mapArgs = new ReplaceMapEventArgs (Guid.Empty, Vector2.zero, 1.0f, string.Empty);
    }
	
	/// <summary>
	/// Drops the texture from all eight map materials, the same set that SetMapTexture and
	/// SetMapToBlank fill.
	/// </summary>
	public void ClearMapTexture() {
		materials.MapRectHiddenMaterial.mainTexture = null;

		materials.MapRectHiddenWithGridMaterial.mainTexture = null;

		materials.MapRectVisibleMaterial.mainTexture = null;

		materials.MapRectVisibleWithGridMaterial.mainTexture = null;

		materials.MapSquareHiddenMaterial.mainTexture = null;

		materials.MapSquareHiddenWithGridMaterial.mainTexture = null;

		materials.MapSquareVisibleMaterial.mainTexture = null;

		materials.MapSquareVisibleWithGridMaterial.mainTexture = null;
	}

	public void ClearMiniatures() {
		// Values are copied out first so both dictionaries can be emptied before any object is
		// destroyed.
		Queue<IMiniature> queuedMinis = new Queue<IMiniature>();

		foreach (var mini in minis.Values) {
			queuedMinis.Enqueue (mini);
		}

		minis.Clear ();
		miniViewIDs.Clear ();
		
		while (queuedMinis.Count > 0) {
			// Destroying the root removes the whole hierarchy the miniature sits in, not only its
			// own GameObject.
			IMiniature mini = queuedMinis.Dequeue ();
			
			// Destroy miniature prefabs.
			UnityEngine.Object.Destroy (mini.transform.root.gameObject);
		}
	}

	public void AddMiniature (IMiniature mini) {
		// Dictionary.Add throws ArgumentException on a repeated Guid; a repeated view ID throws on
		// the next line, after the Guid entry is already stored.
		this.minis.Add (mini.Guid, mini);
		this.miniViewIDs.Add (mini.PhotonViewID, mini);
        SafeDebug.Log("Miniature added, total miniatures now: " + this.minis.Count);
    }
	
	public MiniatureBehaviour MiniatureFromID(Guid id) {
		IMiniature mini;

		// Returns null when the Guid is unknown.
		if (minis.TryGetValue (id, out mini)) {
			return mini.GetBehaviour();
		}
		return null;
	}
	
	public bool TryGetMiniature (Guid id, out IMiniature mini) {
		return minis.TryGetValue (id, out mini);
	}
	
	public bool TryGetMiniature (int viewID, out IMiniature mini) {
		return miniViewIDs.TryGetValue (viewID, out mini);
	}

	/// <summary>
	/// Same view-ID lookup as above, but it returns the component; the out parameter's type picks
	/// the overload, and mini is null when the ID is unknown.
	/// </summary>
	public bool TryGetMiniature (int viewID, out MiniatureBehaviour mini) {
		IMiniature behaviourWithIMiniature = null;
		bool result = miniViewIDs.TryGetValue (viewID, out behaviourWithIMiniature);

		if (result) {
			mini = behaviourWithIMiniature.GetBehaviour ();
		} else {
			mini = null;
		}

		return result;
	}

	public void FaceMiniTowardCamera (GameObject miniGo)
	{
		MiniatureBehaviour mini = miniGo.GetComponentInChildren<MiniatureBehaviour> ();

		if (mini != null) {
			// In top-down view the mini turns along the camera's downward screen direction instead
			// of toward the camera's position.
			if (IsTopDownView) {
				mini.FaceHorizontallyInDirection (-UnityEngine.Camera.main.transform.up);
			} else {
				mini.FaceToward (UnityEngine.Camera.main.transform.position);
			}
		}
	}

	public void FaceMinisTowardCamera ()
	{
		// With no main camera, or no transform, nothing turns; the direction and position are read
		// once and used for every miniature.
		Camera camera = UnityEngine.Camera.main;
		
		if (camera != null) {
			Transform camTransform = camera.transform;
			if (camTransform != null) {
				var directionFromCamToGround = -camTransform.up;
				var camPos = camTransform.position;

				foreach (var item in this.minis)
				{
					if (this.IsTopDownView)
					{
						item.Value.FaceHorizontallyInDirection(directionFromCamToGround);
					}
					else
					{
						item.Value.FaceToward(camPos);
					}
				}
			}
		}
	}
	
	public List<IMiniature> OrphanedMinis() {
		List<IMiniature> orphanedMinis = new List<IMiniature>();
		
		foreach (MiniatureBehaviour mini in minis.Values) {
			// A miniature counts as orphaned when its photon view has no owner player.
			if (mini.photonView.owner == null) {
				SafeDebug.Log ("Orphan mini found.");
				orphanedMinis.Add (mini);
			} else {
				SafeDebug.Log ("Mini not orphaned.");
			}
		}
		
		return orphanedMinis;
	}
	
	/**
	 * Converts map to and from Top-down and Tabletop views.
	 */
	public void RenderIsTopDownView(bool isTopDownView) {
		// The flag is stored first so that later FaceMinisTowardCamera calls use the new view.
		this.IsTopDownView = isTopDownView;
		
		foreach (MiniatureBehaviour mini in minis.Values) {
			mini.RenderTopDown(this.IsTopDownView);
		}
	}
	
	// Removes an object from the scene.
	public void RemoveMiniature (IMiniature mini) {
		// Dictionary.Remove ignores missing keys, so an unregistered miniature is still destroyed
		// without error.
		minis.Remove (mini.Guid);
		miniViewIDs.Remove (mini.PhotonViewID);
		
		UnityEngine.Object.Destroy (mini.transform.root.gameObject);
	}
	
	public void ReplaceMapInfo (ReplaceMapEventArgs mapInfo) {
		var width = mapInfo.Size * PlaneScaleFactor;
		var height = mapInfo.Size * PlaneScaleFactor;
		
		// SetUpGridForMap reads mapArgs, so the new arguments must be stored before it runs.
		this.mapArgs = mapInfo;
		SetUpGridForMap();
	}
	
	public void ReplaceMap (Texture2D mapTexture, ReplaceMapEventArgs mapInfo) {
		// Arguments go in first so the grid scale and offset are built from the new map's Offset
		// and Size.
		ReplaceMapInfo (mapInfo);
		SetMapTexture (mapTexture);
		SetUpGridForMap ();
	}
	
	private string SerializeOT (SerializableTabletop serializableTabletop) {
		Stopwatch stopwatch = new Stopwatch ();
		stopwatch.Start ();
		// Writes the snapshot as XML into a string; it reads only the copy, which lets
		// SerializeAsync run it off the calling thread.
		var serializer = new XmlSerializer (typeof(SerializableTabletop));
		string serialized = string.Empty;
		using (StringWriter textWriter = new StringWriter()) {
			serializer.Serialize(textWriter, serializableTabletop);
			serialized = textWriter.ToString();
		}

		stopwatch.Stop ();
		
		return serialized;
	}

	public void SerializeAsync (bool overrideToUseForegroundProcessing, Action<string> onComplete) {
		// The snapshot is built on the calling thread, since it reads miniature components and the
		// fog-of-war tree. Only the XML step may move to the thread pool, and onComplete is then
		// handed to mainThreadTasks.Call rather than being called from the worker.
		GetSerializableCopyAsync ((serializableTabletop) => {
			// With the override, serializing and onComplete both run synchronously before
			// SerializeAsync returns.
			if (overrideToUseForegroundProcessing) {
				var serialized = SerializeOT (serializableTabletop);
				onComplete (serialized);
			} else {
				ThreadPool.QueueUserWorkItem (new WaitCallback ((nullParameter) => {
                    var serialized = SerializeOT (serializableTabletop);
                    mainThreadTasks.Call (delegate ()
                    {
                        onComplete(serialized);
                    });
                }));
            }
        });
	}

	/// <summary>
	/// Used to override the Init properties for the map.
	/// </summary>
	public void SetMapTexture (Texture2D mapTexture) {
		// Puts the same texture on all eight map materials: rectangle and square, hidden and
		// visible, with and without grid.
		materials.MapRectHiddenMaterial.mainTexture = mapTexture;

		materials.MapRectHiddenWithGridMaterial.mainTexture = mapTexture;

		materials.MapRectVisibleMaterial.mainTexture = mapTexture;

		materials.MapRectVisibleWithGridMaterial.mainTexture = mapTexture;

		materials.MapSquareHiddenMaterial.mainTexture = mapTexture;

		materials.MapSquareHiddenWithGridMaterial.mainTexture = mapTexture;

		materials.MapSquareVisibleMaterial.mainTexture = mapTexture;

		materials.MapSquareVisibleWithGridMaterial.mainTexture = mapTexture;
	}

	/// <summary>
	///  Position and scales the grid textures for the map.
	/// </summary>
	private void SetUpGridForMap ()
	{
        SafeDebug.Log("SetUpGridForMap()");

        Vector2 offset;
		Vector2 scale;

        // MapUtils.SetUpGrid derives one texture scale and one offset from the map's Offset and
        // Size; every material below receives that same pair on _MainTex.
        MapUtils.SetUpGrid (mapArgs.Offset, mapArgs.Size, out offset, out scale);

		var material = materials.MapRectHiddenMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapRectHiddenWithGridMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapRectVisibleMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapRectVisibleWithGridMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapSquareHiddenMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapSquareHiddenWithGridMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapSquareVisibleMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
		
		material = materials.MapSquareVisibleWithGridMaterial;
		material.SetTextureScale (MainTextureName, scale);
		material.SetTextureOffset (MainTextureName, offset);
	}

	/// <summary>
	/// Make the serialized version of the map in the model and invokes onComplete.
	/// </summary>
	/// <param name="onComplete">The callback action.</param>
	public void GetSerializableCopyAsync (Action<SerializableTabletop> onComplete) {
		// The map entry is taken from the current mapArgs, so a cleared map serializes with an
		// empty AssetID and size 1.
		var copy = new SerializableTabletop (
			new SerializableMap(mapArgs.Offset, mapArgs.Size, mapArgs.AssetID, mapArgs.EscapedName), 0);

		// Save each object in the scene.
		foreach (MiniatureBehaviour mini in minis.Values) {
			
			// A object may be in the scene, but not ready to serialize, e.g. if not loaded still from Content folder.
			if (mini.AssetID != Guid.Empty) {
				SerializableBoardPiece boardPiece = new SerializableBoardPiece( mini );
				
				copy.boardPieces.Add (boardPiece);
			}
		}
		
		Stopwatch stopwatch = new Stopwatch ();
		stopwatch.Start ();
		// Copies the fog-of-war visible regions into an SRegions snapshot; the elapsed time and
		// the area and position counts are then logged.
		copy.VisibleRegions = new SRegions (this.FogOfWarTree.VisibleRegions);
		stopwatch.Stop ();
		
		SafeDebug.Log ("Time to get visible regions for serialization: " + stopwatch.ElapsedMilliseconds + "ms for areas: " + copy.VisibleRegions.Areas.Count + " and positions: " + copy.VisibleRegions.Positions.Count);
		
		// onComplete runs synchronously on the caller's thread before this method returns.
		onComplete (copy);
	}
		
	/// <summary>
	/// Displays the blank map from ContentFolder/Resource/Maps/Default.
	/// </summary>
	public void SetMapToBlank () {
        SafeDebug.Log(SafeDebug.eRichTextColour.normal, "TabletopModel.SetMapToBlank()");

        // The "as" cast yields null when nothing at that Resources path is a Texture2D, and the
        // materials then get null.
        Texture2D blank = Resources.Load ("Maps/Default/parchmentForLoadingMap") as Texture2D;

		materials.MapRectHiddenMaterial.mainTexture = blank;

		materials.MapRectHiddenWithGridMaterial.mainTexture = blank;

		materials.MapRectVisibleMaterial.mainTexture = blank;

		materials.MapRectVisibleWithGridMaterial.mainTexture = blank;

		materials.MapSquareHiddenMaterial.mainTexture = blank;

		materials.MapSquareHiddenWithGridMaterial.mainTexture = blank;

		materials.MapSquareVisibleMaterial.mainTexture = blank;

		materials.MapSquareVisibleWithGridMaterial.mainTexture = blank;

		// Lets Unity free assets that are no longer referenced, such as a previous map texture the
		// materials have just released, if nothing else holds it.
		Resources.UnloadUnusedAssets ();
	}
}
