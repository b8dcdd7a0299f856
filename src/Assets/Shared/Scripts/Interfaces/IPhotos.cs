/*
 * Opens a photo picker for a map or a portrait from an on-screen rect, with finished, error and
 * cancelled callbacks.
 */
using UnityEngine;

public interface IPhotos
{
	void PickMapPhotoFromRect(Rect origin, photoPickedDelegate finishedCallback, photoPickingDelegate errorCallback, photoPickingDelegate cancelledCallback);
	void PickPortraitPhotoFromRect(Rect origin, photoPickedDelegate finishedCallback, photoPickingDelegate errorCallback, photoPickingDelegate cancelledCallback);
}
