/// <summary>
/// Callback receiving a temporary filename for a picked photo plus its width fraction.
/// </summary>
public delegate void photoPickedDelegate(string tempFilename, float widthFraction);
