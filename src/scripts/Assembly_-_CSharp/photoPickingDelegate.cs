/// <summary>
/// Callback receiving a message string for the photo-picking step.
/// </summary>
public delegate void photoPickingDelegate(string message);
