/*
 * Read-only view of five settings, each with a matching Action<bool> change event; ISettings adds
 * setters.
 */
using System;
using ZalraDor;

public interface ISettingsInfo : ISettingsLabelInfo
{
	event Action<bool> MapsStartHiddenChanged;
	event Action<bool> MinisFaceCameraChanged;
	event Action<bool> NameMinisWhenAddingChanged;
	event Action<bool> ShowGridChanged;
	event Action<bool> SnapToGridChanged;

	bool MapsStartHidden { get; }
	bool MinisFaceCamera { get; }
	bool NameMinisWhenAdding { get; }
	bool ShowGrid { get; }
	bool SnapToGrid { get; }
}
