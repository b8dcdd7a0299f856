/*
 * Holds the tabletop's state: map arguments and texture, the miniature list, the fog-of-war tree
 * and the top-down view flag. Each of these has methods to change it. Serialisation is
 * asynchronous: one call yields a SerializableTabletop copy and the other a string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ITabletop
{
	bool IsClear { get; set; }
	ReplaceMapEventArgs MapArgs { get; }
	List<IMiniature> Miniatures { get; }

	// FogOfWar.
	IFogOfWarTree FogOfWarTree { get; }
	bool IsTopDownView { get; }

	// Miniature management.
	void AddMiniature(IMiniature mini);
	void ClearMap();
	void ClearMapTexture();
	void ClearMiniatures();
	void FaceMinisTowardCamera();
	void FaceMiniTowardCamera(GameObject miniGo);
	void GetSerializableCopyAsync(Action<SerializableTabletop> onComplete);	
	List<IMiniature> OrphanedMinis();
	void RemoveMiniature(IMiniature mini);
	void RenderIsTopDownView(bool isTopDownView);
	void ReplaceMap(Texture2D mapTexture, ReplaceMapEventArgs mapInfo);
	void ReplaceMapInfo(ReplaceMapEventArgs mapInfo);
	void SerializeAsync(bool overrideToUseForegroundProcessing, Action<string> onComplete);
	void SetMapTexture(Texture2D mapTexture);
	void SetMapToBlank();
	bool TryGetMiniature(Guid id, out IMiniature mini);
	bool TryGetMiniature(int viewID, out IMiniature mini);
	/// <summary>
	/// Two overloads take the same int viewID. The compiler therefore picks one by the type of the
	/// out variable: IMiniature or MiniatureBehaviour.
	/// </summary>
	bool TryGetMiniature(int viewID, out MiniatureBehaviour mini);
}
