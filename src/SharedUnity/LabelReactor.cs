/*
 * Keeps on-screen name labels for tabletop objects in step with the camera and the mini-name
 * setting. LabelReactor wires events into LabelReactorInternal, which works on a LabelReactorState
 * shared across calls: the list of tracked objects with their distances plus the camera, GUI,
 * display and settings services. Camera moves and the displayer's two callbacks are pushed through
 * the async queue, so repositioning and reordering run one at a time against the labelled objects,
 * while Add, Refresh and Remove run at once. Repositioning only moves labels; reordering also
 * resets sibling order, text and font size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZalraDor
{
    public class LabelReactor : ILabelReactor
    {
        private IAsyncQueue<ITabletopLabelledObjects> labelledObjectsQueue;
        private LabelReactorInternal labelReactorI;
        private LabelReactorState state;

        public LabelReactor(ICameraInfo cameraInfo, IGUIUtils guiUtils, ILabelDisplayer labelDisplayer, IAsyncQueue<ITabletopLabelledObjects> labelledObjectsQueue, ISettingsLabelInfo settingsInfo)
        {
            this.labelledObjectsQueue = labelledObjectsQueue;
            state = new LabelReactorState(cameraInfo, guiUtils, labelDisplayer, settingsInfo);
            labelReactorI = new LabelReactorInternal(state);

            // Every camera move enqueues a job; the job does not move labels itself but asks the
            // displayer, which throttles and calls back through the callbacks given to Init.
            cameraInfo.CameraMoved += () => {
                labelledObjectsQueue.Enqueue((tlo, onComplete) => labelReactorI.OnCameraMoved(tlo, onComplete, state));
            };

            // First callback repositions without reordering, second reorders; each is queued so it
            // waits for any job still running on the labelled objects.
            labelDisplayer.Init(() => {
                labelledObjectsQueue.Enqueue((tlo, onComplete) => labelReactorI.RepositionAllWithoutOrdering(tlo, onComplete, state));
            },() => {
                labelledObjectsQueue.Enqueue((tlo, onComplete) => labelReactorI.ReorderAll(tlo, onComplete, state));
            });
        }

        public void Add(Guid itemID, ITabletopLabelledObjects tabletopLabelledObjects)
        {
            labelReactorI.Add(itemID, tabletopLabelledObjects, state);
        }

        /// <summary>
        /// Unlike camera moves, this runs immediately rather than through the queue, and completes
        /// as soon as the reposition request is made.
        /// </summary>
        public void MovedAsync(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete)
        {
            labelReactorI.MovedEnqueue(tabletopLabelledObjects, onComplete, state);
        }

        public void Refresh(Guid guid)
        {
            labelReactorI.Refresh(guid, state);
        }

        public void Remove(Guid guid, ITabletopLabelledObjects tabletopLabelledObjects)
        {
            labelReactorI.Remove(guid, tabletopLabelledObjects, state);
        }
    }

    /// <summary>
    /// The non-monobehaviour internal class containing the domain logic. Makes use of both the LabelReactor state and the tabletops's ILabelledObjects.
    /// </summary>
    public class LabelReactorInternal
    {
        private const float FontSizeFactor = 150;
        private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        public LabelReactorInternal(LabelReactorState state)
        {
            // The subscription captures the state, so toggling the setting shows or hides labels
            // directly, outside the queue.
            state.SettingsInfo.ShowMiniNamesChanged += showLabels => OnShowMiniNamesChanged(showLabels, state);
        }

        public void Add(Guid itemID, ITabletopLabelledObjects tabletopLabelledObjects, LabelReactorState state)
        {
            ILabelledObject target;
            if (tabletopLabelledObjects.TryGetLabelledObject(itemID, out target))
            {
                var up = state.CameraInfo.Up;

                // But do want to add it if not there
                var labelledObjectWithDistance = state.LabelledObjectsWithDistance.Find(o => o.Labelled.Guid == itemID);
                // Tracking is kept even while names are off, so the label can be shown later when
                // the setting turns on.
                if (labelledObjectWithDistance == null)
                {
                    state.LabelledObjectsWithDistance.Add(new LabelledObjectDistanceFromCamera(target, state.CameraInfo));
                }

                if (state.SettingsInfo.ShowMiniNames)
                {
                    Show(target, up, state);
                }
            }
        }

        /// <summary>
        /// Maps depth to 150 / distance rounded, at least 1, then keeps 1 to 4 and even values,
        /// lowers odd values 5 to 13 by one and caps anything above 13 at 14. Example: distance 30
        /// gives 5, shown as 4; distance 15 gives 10; distance 5 gives 30, shown as 14; a negative
        /// distance gives 1.
        /// </summary>
        private int FontSize(float distanceFromCamera)
        {
            int size = Mathf.Max(1, Mathf.RoundToInt(FontSizeFactor / distanceFromCamera));
            switch (size)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    break;
                case 5:
                    size = 4;
                    break;
                case 6:
                    break;
                case 7:
                    size = 6;
                    break;
                case 8:
                    break;
                case 9:
                    size = 8;
                    break;
                case 10:
                    break;
                case 11:
                    size = 10;
                    break;
                case 12:
                    break;
                case 13:
                    size = 12;
                    break;
                default:
                    size = 14;
                    break;
            }

            return size;
        }

        public void MovedEnqueue(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete, LabelReactorState state)
        {
            // Only asks the displayer for a throttled reposition; onComplete runs straight away so
            // the queue is released.
            if (state.SettingsInfo.ShowMiniNames)
            {
                state.LabelDisplayer.RepositionEnqueue();
            }
            onComplete();
        }

        public void OnCameraMoved(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete, LabelReactorState state)
        {
            MovedEnqueue(tabletopLabelledObjects, onComplete, state);
        }

        private void OnShowMiniNamesChanged(bool showLabels, LabelReactorState state)
        {
            // Switching on shows only visible tracked objects; switching off hides every label at
            // once.
            if (showLabels)
            {
                var up = state.CameraInfo.Up;
                foreach (var labelledObject in state.LabelledObjectsWithDistance)
                {
                    if (labelledObject.Labelled.IsVisible)
                    {
                        Show(labelledObject.Labelled, up, state);
                    }
                }
            }
            else
            {
                state.LabelDisplayer.HideAll();
            }
        }

        public void Refresh(Guid guid, LabelReactorState state)
        {
            if (state.SettingsInfo.ShowMiniNames)
            {
                var labelledObjectWithDistance = state.LabelledObjectsWithDistance.Find(m => m.Labelled.Guid == guid);
                if (labelledObjectWithDistance != null)
                {
                    // Font size uses the depth cached when this entry was last updated, not a
                    // fresh camera projection.
                    state.LabelDisplayer.Change(guid, labelledObjectWithDistance.Labelled.EscapedLabelText, labelledObjectWithDistance.Labelled.LabelColour, FontSize(labelledObjectWithDistance.ScreenPosition.z));
                }
            }
        }

        public void Remove(Guid guid, ITabletopLabelledObjects tabletopLabelledObjects, LabelReactorState state)
        {
            var index = state.LabelledObjectsWithDistance.FindIndex(m => m.Labelled.Guid == guid);
            if (index >= 0)
            {
                state.LabelledObjectsWithDistance.RemoveAt(index);

                // When names are off, labels were already hidden by HideAll, so only tracking is
                // dropped.
                if (state.SettingsInfo.ShowMiniNames)
                {
                    state.LabelDisplayer.Hide(guid);
                }
            }
        }

        public void ReorderAll(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete, LabelReactorState state)
        {
            if (state.SettingsInfo.ShowMiniNames)
            {
                // Sort uses the entries' own comparison; walking the sorted list backwards gives
                // the first visible entry the highest sibling index, so it draws above the rest.
                // Hidden entries take no index: five entries with three visible use indices 0, 1
                // and 2.
                state.LabelledObjectsWithDistance.Sort();
                var siblingIndex = 0;
                foreach (var mini in state.LabelledObjectsWithDistance.AsEnumerable().Reverse())
                {
                    if (mini.Labelled.IsVisible)
                    {
                        var labelledObject = mini.Labelled;
                        state.LabelDisplayer.SetOrder(labelledObject.Guid, siblingIndex, labelledObject.EscapedLabelText, labelledObject.LabelColour, FontSize(mini.ScreenPosition.z));
                        ++siblingIndex;
                    }
                }
            }

            // onComplete runs even when names are off, so the queue moves on.
            onComplete();
        }


        public void RepositionAllWithoutOrdering(ITabletopLabelledObjects tabletopLabelledObjects, Action onComplete, LabelReactorState state)
        {
            if (state.SettingsInfo.ShowMiniNames)
            {
                foreach (var labelledObjectWithDistance in state.LabelledObjectsWithDistance)
                {
                    if (labelledObjectWithDistance.Labelled.IsVisible)
                    {
                        // Refreshes the entry's cached screen position from the camera; Refresh
                        // and ReorderAll later read its depth for font size.
                        labelledObjectWithDistance.Update(state.CameraInfo);
                        var screenPosition = labelledObjectWithDistance.ScreenPosition;
                        var uiPosition = state.GUIUtils.UIPositionFromInputPosition(new Vector2(screenPosition.x, screenPosition.y));
                        var labelledObject = labelledObjectWithDistance.Labelled;
                        state.LabelDisplayer.MoveWithoutOrdering(labelledObjectWithDistance.Labelled.Guid, uiPosition);
                    }
                }
            }

            onComplete();
        }

        public void Show(ILabelledObject labelledObject, Vector3 cameraUp, LabelReactorState state)
        {
            // Works from the object's label anchor for the current camera up vector; screen x and
            // y become the UI position and screen z, the depth, picks the font size.
            var worldBottomLeft = labelledObject.LabelBottomCentrePosition(cameraUp);
            var screenPosition = state.CameraInfo.WorldToScreenPoint(worldBottomLeft);
            var uiPosition = state.GUIUtils.UIPositionFromInputPosition(new Vector2(screenPosition.x, screenPosition.y));
            var fontSize = FontSize(screenPosition.z);
            state.LabelDisplayer.Show(labelledObject.Guid, uiPosition, labelledObject.EscapedLabelText, labelledObject.LabelColour, fontSize);
        }
    }

    /// <summary>
    /// The state part of the semi-functional implementation to keep track of current object/distances.
    /// </summary>
    public class LabelReactorState
    {
        /// <summary>
        /// Starts with an empty tracking list; the services stay fixed for the object's life since
        /// every setter is private, while the list itself is changed in place.
        /// </summary>
        public LabelReactorState(ICameraInfo cameraInfo, IGUIUtils guiUtils, ILabelDisplayer labelDisplayer, ISettingsLabelInfo settingsInfo)
        {
            CameraInfo = cameraInfo;
            GUIUtils = guiUtils;
            LabelDisplayer = labelDisplayer;
            LabelledObjectsWithDistance = new List<ILabelledObjectDistanceFromCamera>();
            SettingsInfo = settingsInfo;
        }

        public ICameraInfo CameraInfo { get; private set; }

        public IGUIUtils GUIUtils { get; private set; }

        public ILabelDisplayer LabelDisplayer { get; private set; }

        public List<ILabelledObjectDistanceFromCamera> LabelledObjectsWithDistance { get; private set; }

        public ISettingsLabelInfo SettingsInfo { get; private set; }
    }
}
