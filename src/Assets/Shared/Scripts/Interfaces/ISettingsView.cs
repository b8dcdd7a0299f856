/*
 * Back-capable settings view that raises bool events for four settings.
 */
using System;
using TorvaTia;

public interface ISettingsView : IBackView
{
	event Action<bool> MapsStartHiddenChangedEvent;
	event Action<bool> MinisFaceCameraChangedEvent;
	event Action<bool> ShowGridChangedEvent;
	event Action<bool> SnapToGridChangedEvent;
}
