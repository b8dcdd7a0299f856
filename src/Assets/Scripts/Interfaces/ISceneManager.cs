/*
 * Gathers camera control, fog of war, miniature editing, and map, scenario and texture handling
 * behind one object. It has its own Update and LateUpdate for the owner to drive each frame. Lock
 * changes come out as MiniatureLockChanged, and the fog-of-war mode uses FogOfWarManager.eMode.
 */
using System;
using UnityEngine;
using TorvaTia;

public interface ISceneManager
{
	event Action<Guid, bool> MiniatureLockChanged;

	bool CameraIsEnabled { get; set; }
	bool FogOfWarMapWasChosenLocally { get; }
	FogOfWarManager.eMode FogOfWarMode { get; set; }

	void Update();
	void LateUpdate();

	Texture2D CaptureThumbnail();
	void ElevateCameraBy(float degrees);
	void RotateCameraAroundTarget(float degrees);
	void SendCameraHome();
	void SetCameraPositionAndRotation(Vector3 position, Quaternion rotation);
	void TranslateCameraHorizontallyBy(Vector2 translation);
	void ZoomCameraOut(float zoomOut);

	void FogOfWarHideAll();
	void FogOfWarHideGrid(Vector3 position);
	void FogOfWarRevealAll();
	void FogOfWarRevealGrid(Vector3 position);

	void RepositionLabels();

	void AddMiniatureAtCameraTarget(AddBoardPieceEventArgs args);
	void EndMove(IMiniature mini);
	void LockMiniature(IMiniature mini, bool locked);
	void MoveMiniTo(IMiniature mini, Vector3 location);
	void RemoveAllMiniatures();
	void RemoveMini(IMiniature mini);
	void RenameMini(string escapedName, IMiniature mini);

	void ClearTextures();
	/// <summary>
	/// GetMapNameAsync and JSONableAsync return their results through their callbacks only, not as
	/// return values.
	/// </summary>
	void GetMapNameAsync(Action<string> onGotMapName);
	void JSONableAsync(Action<object> onJSONable);
	void LoadScenario(SerializableScene scenario);
	void LoadTextures();
	/// <summary>
	/// Takes isInitialPlacement on top of the flags IFogOfWarReactor.ReplaceMapAsync receives.
	/// </summary>
	void ReplaceMap(ReplaceMapEventArgs me, bool chosenLocally, bool isInitialPlacement, bool showExtents);
	/// <summary>
	/// Takes the same foreground-processing override as ITabletop.SerializeAsync.
	/// </summary>
	void Save(bool overrideToUseForegroundProcessing);
	void SetMapToBlank();
}
