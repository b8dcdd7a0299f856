using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Sizes and conversions for the uGUI views.
    /// Input space is screen pixels with a bottom-left origin (Input.mousePosition, touches); the canvas is a screen space
    /// overlay, so the world corners of its RectTransforms are input space too. uGUI space is the canvas' own units:
    /// input space divided by the CanvasScaler's scale factor.
    /// </summary>
    public class GUIUtils : IGUIUtils
    {
        private const float TouchSizeInUIUnits = 44f;
        // GUISpec keeps the canvas at a constant physical size of 96 uGUI units an inch; a point is 1/72 inch.
        private const float UIUnitsPerInch = 96f;
        private const float PointsPerInch = 72f;

        private ICanvasScalerWrapper canvasScaler;

        public GUIUtils(ICanvasScalerWrapper canvasScaler)
        {
            this.canvasScaler = canvasScaler;
        }

        #region Sizes

        /// <summary>The size of a finger's touch in input space (pixels).</summary>
        public float CurrentTouchSizeInPixels
        {
            get { return TouchSize * ScaleFactor; }
        }

        /// <summary>How long a press must be held to count as a long press.</summary>
        public float LongPressPeriodSeconds
        {
            get { return 0.5f; }
        }

        /// <summary>The usual margin between elements, in uGUI units.</summary>
        public float MarginGeneral
        {
            get { return 8f; }
        }

        /// <summary>A small margin, in uGUI units.</summary>
        public float MarginSmall
        {
            get { return 4f; }
        }

        /// <summary>The width of a scroll bar, in uGUI units.</summary>
        public float ScrollbarWidth
        {
            get { return 8f; }
        }

        /// <summary>The most characters a text field takes.</summary>
        public int TextFieldMaxLength
        {
            get { return 100; }
        }

        /// <summary>The size of a finger's touch in uGUI units.</summary>
        public float TouchSize
        {
            get { return TouchSizeInUIUnits; }
        }

        /// <summary>The size of a finger's touch in points (1/72 inch).</summary>
        public float TouchSizeInPoints
        {
            get { return TouchSize * PointsPerInch / UIUnitsPerInch; }
        }

        #endregion

        #region Conversions

        public List<GameObject> GetDescendentsWithTag(GameObject parent, string tag)
        {
            var found = new List<GameObject>();
            AddDescendentsWithTag(parent.transform, tag, found);
            return found;
        }

        /// <summary>The rect covered by the RectTransform, from its world corners.</summary>
        public Rect GetWorldSpaceRect(RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Corners: bottom-left, top-left, top-right, bottom-right.
            float xMin = Mathf.Min(corners[0].x, corners[2].x);
            float yMin = Mathf.Min(corners[0].y, corners[2].y);
            float xMax = Mathf.Max(corners[0].x, corners[2].x);
            float yMax = Mathf.Max(corners[0].y, corners[2].y);
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        public Vector2 InputPointFromCentreOfUIRect(RectTransform uiRect)
        {
            return InputRectFromUIRect(uiRect).center;
        }

        public Rect InputRectFromUIRect(RectTransform uiRect)
        {
            return GetWorldSpaceRect(uiRect);
        }

        /// <summary>
        /// Calls the action whenever the screen's size has changed (checked once a frame).
        /// </summary>
        public void OnResized(Action onResizedAction)
        {
            ScreenResizeWatcherBehaviour.Watch(onResizedAction);
        }

        public bool RectTransformContainsInputPoint(GameObject uiObject, Vector2 inputPosition)
        {
            RectTransform rectTransform = uiObject.GetComponent<RectTransform>();
            return rectTransform != null && InputRectFromUIRect(rectTransform).Contains(inputPosition);
        }

        /// <summary>
        /// Puts the toolbar at its ideal anchored position (its left top), then moves it vertically as little as
        /// needed to keep it on the screen.
        /// </summary>
        public void SetToolbarVerticalFromLeftPosition(RectTransform rect, Vector2 idealLeftTop)
        {
            rect.anchoredPosition = idealLeftTop;
            Rect inputRect = InputRectFromUIRect(rect);
            float shift = 0f;
            if (inputRect.yMin < 0f)
            {
                shift = -inputRect.yMin;
            }
            if (inputRect.yMax + shift > Screen.height)
            {
                shift = Screen.height - inputRect.yMax;
            }
            if (shift != 0f)
            {
                rect.anchoredPosition = idealLeftTop + new Vector2(0f, shift / ScaleFactor);
            }
        }

        /// <summary>
        /// Moves the toolbar so that its top left is at the input point, kept within the screen.
        /// </summary>
        public void SetToolbarUIPositionFromInputPoint(Vector2 inputPosition, RectTransform toolbarTransform)
        {
            Rect inputRect = InputRectFromUIRect(toolbarTransform);
            float left = Mathf.Clamp(inputPosition.x, 0f, Mathf.Max(0f, Screen.width - inputRect.width));
            float top = Mathf.Clamp(inputPosition.y, Mathf.Min(inputRect.height, Screen.height), Screen.height);
            Vector2 shift = new Vector2(left - inputRect.xMin, top - inputRect.yMax);
            toolbarTransform.anchoredPosition = toolbarTransform.anchoredPosition + (shift / ScaleFactor);
        }

        public Vector2 UIPositionFromInputPosition(Vector2 inputPosition)
        {
            return inputPosition / ScaleFactor;
        }

        /// <summary>
        /// True while a press has not moved further than half a touch from where it went down.
        /// </summary>
        public bool WithinPressThreshold(Vector2 inputPosition, Vector2 downPosition)
        {
            return (inputPosition - downPosition).magnitude <= CurrentTouchSizeInPixels * 0.5f;
        }

        #endregion

        #region Helpers

        private float ScaleFactor
        {
            get
            {
                float scaleFactor = canvasScaler.ScaleFactor;
                return scaleFactor > 0f ? scaleFactor : 1f;
            }
        }

        private static void AddDescendentsWithTag(Transform parent, string tag, List<GameObject> found)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.gameObject.tag == tag)
                {
                    found.Add(child.gameObject);
                }
                AddDescendentsWithTag(child, tag, found);
            }
        }

        #endregion
    }
}
