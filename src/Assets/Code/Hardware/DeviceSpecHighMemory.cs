using ZalraDor;

/// <summary>
/// High memory configuration, this is set for all platforms and when reported device stats
/// indicate that more memory is available.
/// </summary>
public class DeviceSpecHighMemory : IDeviceSpec
{
   public DeviceSpecHighMemory()
   {
      SafeDebug.Log("High memory config in use.");
   }

   /// <summary>
   /// Virtual so the low-memory spec can derive its sizes from these base values.
   /// </summary>
   public virtual int MapSize
   {
      get { return 2048; }
   }

   public virtual int MiniaturePortraitSize
   {
      get { return 512; }
   }

    public virtual bool UseMediumSizedTextures
    {
        get { return true; }
    }
}
