using System;

/// <summary>
/// Handler of the events that views raise (Back, Home, Remove...): each raiser passes itself and EventArgs.Empty.
/// </summary>
public delegate void GUIEventHandler(object sender, EventArgs e);
