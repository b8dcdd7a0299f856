/*
 * Maps view with back, new-map and replace-map events; PressedOnEditableMap returns whether an
 * editable map was pressed and, if so, its group and item.
 */
using UnityEngine;

namespace TorvaTia
{
    public interface IMapsView : IView
    {
        event GUIEventHandler BackEvent;
        event RectEventHandler NewMapEvent;
        event ReplaceMapHandler ReplaceMapEvent;

        bool PressedOnEditableMap(out int group, out int item);
    }
}
