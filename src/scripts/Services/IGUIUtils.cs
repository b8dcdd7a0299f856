/*
 * UI layout and input helpers: touch-size and margin metrics, conversions between input
 * coordinates and UI rectangles or positions, hit testing and toolbar placement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    public interface IGUIUtils
    {
        /// <summary>
        /// The touch target size is offered three ways: current pixels, TouchSize and points.
        /// </summary>
        float CurrentTouchSizeInPixels { get; }
        float LongPressPeriodSeconds { get; }
        float MarginGeneral { get; }
        float MarginSmall { get; }
        float ScrollbarWidth { get; }
        int TextFieldMaxLength { get; }
        float TouchSize { get; }
        float TouchSizeInPoints { get; }

        /// <summary>
        /// Returns the descendant GameObjects of parent that carry the given tag.
        /// </summary>
        List<GameObject> GetDescendentsWithTag(GameObject parent, string tag);
        Rect GetWorldSpaceRect(RectTransform rectTransform);
        Vector2 InputPointFromCentreOfUIRect(RectTransform uiRect);
        Rect InputRectFromUIRect(RectTransform uiRect);
        /// <summary>
        /// Registers an action to be run on resize.
        /// </summary>
        void OnResized(System.Action onResizedAction);
        bool RectTransformContainsInputPoint(GameObject uiObject, Vector2 inputPosition);
        void SetToolbarVerticalFromLeftPosition(RectTransform rect, Vector2 idealLeftTop);
        void SetToolbarUIPositionFromInputPoint(Vector2 inputPosition, RectTransform toolbarTransform);
        Vector2 UIPositionFromInputPosition(Vector2 inputPosition);
        /// <summary>
        /// Compares an input position with the press-down position and returns whether it lies
        /// within the press threshold.
        /// </summary>
        bool WithinPressThreshold(Vector2 inputPosition, Vector2 downPosition);
    }
}
