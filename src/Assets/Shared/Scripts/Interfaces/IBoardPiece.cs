/*
 * Declares a board piece with an IsMine flag and facing methods.
 */
using UnityEngine;

public interface IBoardPiece
{
	bool IsMine { get; }

	void FaceHorizontallyInDirection(Vector3 forward);
	void FaceToward(Vector3 lookAt);
}
