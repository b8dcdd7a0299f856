/// <summary>
/// The state of the user settings.
/// </summary>
public class SettingsState
{
    /// <summary>
    /// These defaults match the fallbacks Settings.Load uses for missing keys, so a fresh state and
    /// a first-run load agree: MapsStartHidden and MinisFaceCamera false, the other four true.
    /// </summary>
    public SettingsState()
    {
        this.MapsStartHidden = false;
        this.MinisFaceCamera = false;
        this.NameMinisWhenAdding = true;
        this.ShowGrid = true;
        this.ShowMiniNames = true;
        this.SnapToGrid = true;
    }

    #region properties
    public bool MapsStartHidden { get; set; }
    public bool MinisFaceCamera { get; set; }
    public bool NameMinisWhenAdding { get; set; }
    public bool ShowGrid { get; set; }
    public bool ShowMiniNames { get; set; }
    public bool SnapToGrid { get; set; }
    #endregion
}
