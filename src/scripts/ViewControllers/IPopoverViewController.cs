/*
 * Popover controller that raises completed and cleared events, is driven by OnGUI and Update,
 * reports IsPopped, and is told when its parent view will disappear.
 */
using UnityEngine;

namespace TorvaTia
{
    public interface IPopoverViewController
    {
        event GUIEventHandler PopoverCompletedEvent;
        event GUIEventHandler PopoverClearedEvent;
        bool IsPopped { get; }
        void Clear();
        void OnGUI(bool pressIsForPopping);
        void Update();
        void OnParentViewWillDisappear();
    }
}
