/*
 * Settings controller with back navigation and a visual-only view, taking one bool per toggle:
 * maps start hidden, minis face the camera, name minis when adding, show grid, show mini names and
 * snap to grid.
 */
namespace TorvaTia
{
    public interface ISettingsViewController : IBackViewController, IVisualOnlyViewController
    {
        void OnMapsStartHiddenChanged(bool mapsStartHidden);
        void OnMinisFaceCameraChanged(bool minisFaceCamera);
        void OnNameMinisWhenAddingChanged(bool nameMiniWhenAdding);
        void OnShowGridChanged(bool showGrid);
        void OnShowMiniNamesChanged(bool showName);
        void OnSnapToGridChanged(bool snapToGrid);
    }

}
