/*
 * Exposes six user preference flags through ISettings, ISettingsInfo and ISettingsLabelInfo,
 * keeping the values in the SettingsState passed in and storing them through an
 * IPlayerPrefsWrapper. Each property setter writes the state and raises its own change event only
 * when the value really changes. Load copies stored values into the state and Save writes them
 * back and flushes the store; neither raises change events.
 */
using System;

using ZalraDor;

public class Settings : ISettings, ISettingsInfo, ISettingsLabelInfo
{
    #region events
    /// <summary>
    /// Each event passes the flag's new value and fires only from its property setter.
    /// </summary>
    public event Action<bool> MapsStartHiddenChanged;
    public event Action<bool> MinisFaceCameraChanged;
    public event Action<bool> NameMinisWhenAddingChanged;
    public event Action<bool> ShowGridChanged;
    public event Action<bool> ShowMiniNamesChanged;
    public event Action<bool> SnapToGridChanged;
    #endregion

    private const string kMapsStartHidden = "MapsStartHidden";
    private const string kMinisFaceCamera = "MinisFaceCamera";
    private const string kNameMinisWhenAdding = "NameMinisWhenAdding";
    private const string kShowGrid = "ShowGrid";
    private const string kShowMiniNames = "ShowMiniNames";
    private const string kSnapToGrid = "SnapToGrid";

    /// <summary>
    /// The caller's object, not a copy: Load overwrites its values in place, so any other holder of
    /// this state sees them.
    /// </summary>
    private SettingsState state;
    private IPlayerPrefsWrapper settingsPersistence;

    public Settings(SettingsState state, IPlayerPrefsWrapper settingsPersistence)
    {
        this.state = state;
        this.settingsPersistence = settingsPersistence;
        // Loading at construction means stored values replace whatever the passed state held
        // before any property is read.
        Load();
    }

    #region properties

    public bool MapsStartHidden
    {
        get { return this.state.MapsStartHidden; }
        set
        {
            // The equality check keeps redundant sets silent: setting true when it is already true
            // raises nothing. The handler gets the new value; the other five setters follow the
            // same pattern.
            if (this.state.MapsStartHidden != value)
            {
                this.state.MapsStartHidden = value;
                if (this.MapsStartHiddenChanged != null)
                {
                    this.MapsStartHiddenChanged(this.state.MapsStartHidden);
                }
            }
        }
    }
    public bool MinisFaceCamera
    {
        get { return this.state.MinisFaceCamera; }
        set
        {
            if (this.state.MinisFaceCamera != value)
            {
                this.state.MinisFaceCamera = value;
                if (this.MinisFaceCameraChanged != null)
                {
                    this.MinisFaceCameraChanged(this.state.MinisFaceCamera);
                }
            }
        }
    }
    public bool NameMinisWhenAdding
    {
        get { return this.state.NameMinisWhenAdding; }
        set
        {
            if (this.state.NameMinisWhenAdding != value)
            {
                this.state.NameMinisWhenAdding = value;
                if (this.NameMinisWhenAddingChanged != null)
                {
                    this.NameMinisWhenAddingChanged(this.state.NameMinisWhenAdding);
                }
            }
        }
    }
    public bool ShowGrid
    {
        get { return this.state.ShowGrid; }
        set
        {
            if (this.state.ShowGrid != value)
            {
                this.state.ShowGrid = value;
                if (this.ShowGridChanged != null)
                {
                    this.ShowGridChanged(this.state.ShowGrid);
                }
            }
        }
    }
    public bool ShowMiniNames
    {
        get { return this.state.ShowMiniNames; }
        set
        {
            if (this.state.ShowMiniNames != value)
            {
                this.state.ShowMiniNames = value;
                if (this.ShowMiniNamesChanged != null)
                {
                    this.ShowMiniNamesChanged(this.state.ShowMiniNames);
                }
            }
        }
    }
    public bool SnapToGrid
    {
        get { return this.state.SnapToGrid; }
        set
        {
            if (this.state.SnapToGrid != value)
            {
                this.state.SnapToGrid = value;
                if (this.SnapToGridChanged != null)
                {
                    this.SnapToGridChanged(this.state.SnapToGrid);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Writes the state fields directly, bypassing the setters, so listeners are not told about
    /// loaded values. Missing keys fall back to false for MapsStartHidden and MinisFaceCamera and
    /// to true for the other four.
    /// </summary>
    public void Load()
    {
        this.state.MapsStartHidden = this.settingsPersistence.GetBool(kMapsStartHidden, false);
        this.state.MinisFaceCamera = this.settingsPersistence.GetBool(kMinisFaceCamera, false);
        this.state.NameMinisWhenAdding = this.settingsPersistence.GetBool(kNameMinisWhenAdding, true);
        this.state.ShowGrid = this.settingsPersistence.GetBool(kShowGrid, true);
        this.state.ShowMiniNames = this.settingsPersistence.GetBool(kShowMiniNames, true);
        this.state.SnapToGrid = this.settingsPersistence.GetBool(kSnapToGrid, true);
    }

    /// <summary>
    /// Setters do not save; changes reach the store only when Save is called.
    /// </summary>
    public void Save()
    {
        this.settingsPersistence.SetBool(kMapsStartHidden, this.state.MapsStartHidden);
        this.settingsPersistence.SetBool(kMinisFaceCamera, this.state.MinisFaceCamera);
        this.settingsPersistence.SetBool(kNameMinisWhenAdding, this.state.NameMinisWhenAdding);
        this.settingsPersistence.SetBool(kShowGrid, this.state.ShowGrid);
        this.settingsPersistence.SetBool(kShowMiniNames, this.state.ShowMiniNames);
        this.settingsPersistence.SetBool(kSnapToGrid, this.state.SnapToGrid);

        // Runs after all six values are set on the wrapper.
        this.settingsPersistence.Save();
    }
}
