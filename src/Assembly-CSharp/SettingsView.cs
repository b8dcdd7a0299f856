/*
 * Shows a settings page with four checkboxes whose starting values come from ISettings, and
 * reports changes only when the user goes back. Each OnGUI frame snapshots the current values and
 * draws each toggle from that snapshot. It then stores the toggle's result, passing a per-setting
 * dirty flag by reference to the toggle helper. OnBack raises a change event for each setting
 * whose flag is set, carrying its final value.
 */
using System;
using UnityEngine;
using TorvaTia;

public class SettingsView : BackView, IBackView, ISettingsView, IView, IVisualOnlyView
{
	/// <summary>
	/// Read only in the constructor; this view never writes values back, it only announces them
	/// through events.
	/// </summary>
	private ISettings settings;

	private bool mapsStartHidden;

	private bool minisFaceCamera;

	private bool showGrid;

	private bool snapToGrid;

	/// <summary>
	/// Each Prev field holds its value as it stood at the start of the current frame, the input to
	/// that frame's toggle.
	/// </summary>
	private bool mapsStartHiddenPrev;

	private bool showGridPrev;

	private bool snapToGridPrev;

	private bool minisFaceCameraPrev;

	/// <summary>
	/// Flags start false and are passed by reference to the toggle helper; only a set flag lets
	/// OnBack raise that setting's event.
	/// </summary>
	private bool mapsStartHiddenIsDirty;

	private bool showGridIsDirty;

	private bool snapToGridIsDirty;

	private bool minisFaceCameraIsDirty;

	public event Action<bool> MapsStartHiddenChangedEvent;

	public event Action<bool> MinisFaceCameraChangedEvent;

	public event Action<bool> ShowGridChangedEvent;

	public event Action<bool> SnapToGridChangedEvent;

	public SettingsView(ISettings settings)
	{
		this.settings = settings;
		mapsStartHidden = settings.MapsStartHidden;
		showGrid = settings.ShowGrid;
		snapToGrid = settings.SnapToGrid;
		minisFaceCamera = settings.MinisFaceCamera;
		mapsStartHiddenIsDirty = false;
		showGridIsDirty = false;
		snapToGridIsDirty = false;
		minisFaceCameraIsDirty = false;
	}

	/// <summary>
	/// Events are raised in a fixed order (maps hidden, grid, snap, face camera); each one is
	/// skipped when its flag is clear or no handler is attached.
	/// </summary>
	protected override void OnBack()
	{
		if (mapsStartHiddenIsDirty && this.MapsStartHiddenChangedEvent != null)
		{
			this.MapsStartHiddenChangedEvent(mapsStartHidden);
		}
		if (showGridIsDirty && this.ShowGridChangedEvent != null)
		{
			this.ShowGridChangedEvent(showGrid);
		}
		if (snapToGridIsDirty && this.SnapToGridChangedEvent != null)
		{
			this.SnapToGridChangedEvent(snapToGrid);
		}
		if (minisFaceCameraIsDirty && this.MinisFaceCameraChangedEvent != null)
		{
			this.MinisFaceCameraChangedEvent(minisFaceCamera);
		}
	}

	public override void OnGUI()
	{
		DrawViewWithTopToolbar("Settings");
		base.OnGUI();
		mapsStartHiddenPrev = mapsStartHidden;
		showGridPrev = showGrid;
		snapToGridPrev = snapToGrid;
		minisFaceCameraPrev = minisFaceCamera;
		Vector2 origin = default(Vector2);
		origin.x = GUISpec.Current.CheckBoxHorizontalMargin;
		origin.y = GUISpec.Current.PageContentTop;
		// Checkboxes span the screen width minus the margin on both sides; for example, a
		// 1080-wide screen with a 40 margin gives 1000.
		float widthFitted = (float)Screen.width - 2f * GUISpec.Current.CheckBoxHorizontalMargin;
		float bottom = default(float);
		// Each toggle starts at the previous one's bottom, stacking the rows down from
		// PageContentTop.
		mapsStartHidden = ToggleAlignedTopLeftFittedDirty(origin, mapsStartHiddenPrev, "Maps start off hidden by fog of war", widthFitted, ref mapsStartHiddenIsDirty, out bottom);
		origin.y = bottom;
		showGrid = ToggleAlignedTopLeftFittedDirty(origin, showGridPrev, "Show grid", widthFitted, ref showGridIsDirty, out bottom);
		origin.y = bottom;
		snapToGrid = ToggleAlignedTopLeftFittedDirty(origin, snapToGridPrev, "Snap to grid", widthFitted, ref snapToGridIsDirty, out bottom);
		origin.y = bottom;
		minisFaceCamera = ToggleAlignedTopLeftFittedDirty(origin, minisFaceCamera, "Miniatures always face you", widthFitted, ref minisFaceCameraIsDirty, out bottom);
	}
}
