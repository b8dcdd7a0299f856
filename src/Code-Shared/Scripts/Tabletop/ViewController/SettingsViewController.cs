/*
 * Settings screen controller. Each change handler writes the new value straight into the shared
 * settings object and marks it changed. OnBack returns to a new play screen and writes settings to
 * storage only when something changed.
 */
using TorvaTia;
using ZalraDor;

public class SettingsViewController : VisualOnlyViewControllerTabletop, IBackViewController, TorvaTia.ISettingsViewController
{
    #region Private members
    private IGameAuthority gameAuthority;
    private ISettings settings;
    /// <summary>
    /// Set by every change handler, even when the value is unchanged, and never cleared, so any
    /// toggle during this visit leads to a save on OnBack.
    /// </summary>
    private bool settingsChanged = false;
    #endregion

    #region Constructors
    public SettingsViewController(
        IViewControllerFactoryTabletop theViewControllerFactory,
        IGameAuthority gameAuthority,
        ISettings settings
        )
        : base(theViewControllerFactory)
    {
        this.gameAuthority = gameAuthority;
        this.settings = settings;
    }
    #endregion

    #region Public methods
    public void OnBack()
    {
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
        
        // Settings are only saved when there's been a change, because some phones with limited storage
        // don't seem to always load settings properly. So let's not save unnecessarily.

        if (settingsChanged)
        {
            // The save runs after both transitions have started, and the values are already live
            // in settings whether or not this call happens.
            settings.Save();
        }
    }

    public void OnMapsStartHiddenChanged(bool mapsStartHidden)
    {
        settings.MapsStartHidden = mapsStartHidden;
        settingsChanged = true;
    }        

    public void OnMinisFaceCameraChanged(bool minisFaceCamera)
    {
        settings.MinisFaceCamera = minisFaceCamera;
        settingsChanged = true;
    }

    public void OnNameMinisWhenAddingChanged(bool nameWhenAdding)
    {
        settings.NameMinisWhenAdding = nameWhenAdding;
        settingsChanged = true;
    }

    public void OnShowGridChanged(bool showGrid)
    {
        settings.ShowGrid = showGrid;
        settingsChanged = true;
    }

    public void OnShowMiniNamesChanged(bool showNames)
    {
        settings.ShowMiniNames = showNames;
        settingsChanged = true;
    }

    public void OnSnapToGridChanged(bool snapToGrid)
    {
        settings.SnapToGrid = snapToGrid;
        settingsChanged = true;
    }
    #endregion
}
