using ZalraDor;

/// <summary>
/// Low memory configuration, this is set for all platforms and when reported device stats
/// indicate that higher resolutions are not possible, (e.g. on low-end mobile phones).
/// </summary>
public class DeviceSpecLowMemory : DeviceSpecHighMemory
{
  /// <summary>
  /// Halves the base sizes: MapSize 2048 becomes 1024 and MiniaturePortraitSize 512 becomes 256.
  /// The int cast truncates.
  /// </summary>
  const float Scale = 0.5f;

  public DeviceSpecLowMemory()
  {
    SafeDebug.Log("Low memory config in use.");
    }

   public override int MapSize
   {
       get { return (int)(base.MapSize * Scale); }
   }

   public override int MiniaturePortraitSize
   {
       get { return (int)(base.MiniaturePortraitSize * Scale); }
   }

    public override bool UseMediumSizedTextures
    {
        get { return false; }
    }
}
