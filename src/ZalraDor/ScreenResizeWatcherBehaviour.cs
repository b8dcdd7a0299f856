/*
 * Creates a single watcher object on the first Watch call and keeps a list of callbacks on it.
 * Each frame, Update compares the screen size with the last size seen and runs every callback once
 * per change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Checks the screen's size once a frame and calls the watchers when it has changed (GUIUtils.OnResized).
    /// </summary>
    public class ScreenResizeWatcherBehaviour : MonoBehaviour
    {
        private static ScreenResizeWatcherBehaviour instance;

        private List<Action> onResizedActions = new List<Action>();
        private int lastWidth;
        private int lastHeight;

        public static void Watch(Action onResizedAction)
        {
            if (instance == null)
            {
                var watcherObject = new GameObject("ScreenResizeWatcher");
                instance = watcherObject.AddComponent<ScreenResizeWatcherBehaviour>();
                // The size at creation is the baseline, so no callback fires on the first frame.
                instance.lastWidth = Screen.width;
                instance.lastHeight = Screen.height;
            }
            instance.onResizedActions.Add(onResizedAction);
        }

        void Update()
        {
            if (Screen.width != lastWidth || Screen.height != lastHeight)
            {
                lastWidth = Screen.width;
                lastHeight = Screen.height;
                // A copy is iterated, so a callback that calls Watch can add to the list without
                // breaking the loop.
                foreach (Action onResized in onResizedActions.ToArray())
                {
                    onResized();
                }
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
