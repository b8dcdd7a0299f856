/*
 * Answers every settings query with fixed values: MapsStartHidden is always true, and every other
 * flag is always false. Setters discard the assigned value, and Save and Load do nothing. None of
 * the six change events is ever raised, so listeners never observe a change.
 */
using System;
using ZalraDor;

namespace Bugs
{
    public class Settings : ISettings, ISettingsInfo, ISettingsLabelInfo
    {
        public event Action<bool> MapsStartHiddenChanged;
        public event Action<bool> MinisFaceCameraChanged;
        public event Action<bool> NameMinisWhenAddingChanged;
        public event Action<bool> ShowGridChanged;
        public event Action<bool> SnapToGridChanged;
        public event Action<bool> ShowMiniNamesChanged;

        public void Save()
        {
        }

        public void Load()
        {
        }

        public bool MapsStartHidden
        {
            // The only flag reported as true, whatever is assigned.
            get { return true; }
            set { }
        }

        public bool MinisFaceCamera
        {
            get { return false; }
            set { }
        }

        public bool NameMinisWhenAdding
        {
            get { return false; }
            set { }
        }

        public bool ShowGrid
        {
            get { return false; }
            set { }
        }

        public bool ShowMiniNames
        {
            get { return false; }
            set { }
        }

        public bool SnapToGrid
        {
            get { return false; }
            set { }
        }
    }
}
