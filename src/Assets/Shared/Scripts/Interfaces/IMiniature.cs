/*
 * A miniature on the tabletop, joining the board piece, label and info interfaces with its asset
 * and Photon view IDs, lock, hidden and invisible flags, and position. SetDark and DisplayNormally
 * take the topDown flag and an IMaterialFactory, which offers Dark and normal miniature materials.
 */
using System;
using UnityEngine;
using ZalraDor;

public interface IMiniature : IEquatable<IMiniatureInfo>, IBoardPiece, ILabelledObject, ILabelledObjectEditable, IMiniatureInfo
{
	Guid AssetID { get; }
	bool Hidden { get; }
	bool Invisible { get; }
	bool Locked { get; set; }
	int PhotonViewID { get; }
	Vector3 Position { get; }
	eBoardPieceFormFactor PreferredFormFactor { get; }
	bool SilhouetteHasBeenCutOut { get; }
	Transform transform { get; }

	void DisableRenderingAndRaycastHits(ITabletopController tabletopController);
	MiniatureBehaviour GetBehaviour();

	void MoveToAsync(Vector3 location, ITabletopController tabletopController, Action onComplete);
	void RenderTopDown(bool isTopDown);
	void DisplayNormally(bool topDown, IMaterialFactory materials, ITabletopController tabletopController);
	void SetDark(bool topDown, IMaterialFactory materials);
	void StartMovingTowardNearestSnapLocation();
	void UpdateTexture(Texture2D texture, Mesh silhouetteMesh);
}
