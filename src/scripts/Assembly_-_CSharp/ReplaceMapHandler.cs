/// <summary>
/// Event handler signature receiving the sender and a ReplaceMapEventArgs.
/// </summary>
public delegate void ReplaceMapHandler(object sender, ReplaceMapEventArgs me);
