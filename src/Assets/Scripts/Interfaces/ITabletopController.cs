/*
 * Acts as the controller the scene calls for all tabletop work. Through its base interfaces it
 * combines per-frame hooks, read-only info, map texture setting and labelled objects. Fog-of-war,
 * miniature and map operations are grouped under Tabletop Field Redirects. Most members are Async
 * and report through callbacks. Some queries come in both forms, such as MiniatureExists and
 * MiniatureExistsAsync, so callers can choose between an immediate answer and a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public interface ITabletopController : ITabletopControllerUpdater, ITabletopControllerInfo, ITabletopSetter, ITabletopLabelledObjects
{
	#region Properties
	bool IsClear { get; set; }
	bool IsTopDownView { get; }
	#endregion

	#region Fields
	List<IMiniature> Miniatures { get; }
	#endregion

	#region Methods
	void ClearTextures();
	void GetSerializableTabletopAsync(Action<SerializableTabletop> onComplete);
	void LoadTexturesAsync();
	void SerializeAsync(bool overrideToUseForegroundProcessing, Action<string> onComplete);
	/// <summary>
	/// Takes no callback, so the caller gets no signal when the change has been applied.
	/// </summary>
	void SetClearAsync(bool isClear);
	void SetRenderIsTopDownView(bool isTopDown);
	#endregion

	#region Tabletop Field Redirects
	#region FogOfWarTree Methods
	void FogOfWarHideAllAsync(Action onComplete);
	void FogOfWarHideGridAsync(Vector3 position, bool optimizeImmediately, Action onComplete);
	void FogOfWarOptimizeAsync(Action onComplete);
	void FogOfWarRevealAllAsync(Action onComplete);
	void FogOfWarRevealAreaAsync(Rect area, bool optimizeImmediately, Action onComplete);
	void FogOfWarRevealGridAsync(Vector3 position, bool optimizeImmediately, Action onComplete);
	#endregion

	#region Miniatures Methods
	void AddMiniatureAsync(IMiniature mini, Action onComplete);
	/// <summary>
	/// EndMoveAsync and MoveToAsync take no callback, unlike RemoveAsync and AddMiniatureAsync.
	/// </summary>
	void EndMoveAsync(IMiniature mini);
	void FaceMinisTowardCameraIfNecessary();
	void GetMiniaturesAsync(Action<List<IMiniature>> gotMiniatures);
	void GetOrphanedMinisAsync(Action<List<IMiniature>> gotMiniatures);
	void GetSerializableMiniaturesListAsync(Action<List<SerializableBoardPiece>> onGotMiniatures);
	bool MiniatureExists(int photonViewID);
	void MiniatureExistsAsync(int photonViewID, Action<bool> onExists);
	void MoveToAsync(IMiniature mini, Vector3 location);
	void RemoveAsync(IMiniature mini, Action onComplete);
	void RemoveMiniatureAsync(int viewID, Action onComplete);
	/// <summary>
	/// Answers directly through the out parameter, with no async form in this interface.
	/// </summary>
	bool TryGetMiniature(Guid guid, out IMiniature mini);
	bool TryGetMiniature(int viewID, out IMiniature mini);
	#endregion

	#region Map Methods
	void ClearMapEntirely();
	void ReplaceMapAsync(ReplaceMapEventArgs args, bool showExtents, Action onComplete);
	/// <summary>
	/// Takes no callback, unlike ReplaceMapAsync.
	/// </summary>
	void SetMapToBlankAsync();
	#endregion
	#endregion
}
