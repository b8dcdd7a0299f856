using UnityEngine;

using ZalraDor;

/// <summary>
/// Utility class to create a device spec with appropriate configuration for the runtime platform.
/// </summary>
public static class DeviceSpec
{
    /// <summary>
    /// The high-memory spec applies until Set runs.
    /// </summary>
    static IDeviceSpec current = new DeviceSpecHighMemory();

    public static IDeviceSpec Current
    {
        get { return current; }
    }
       
    public static void Set()
    {
        SafeDebug.Log(
            "Graphics memory: " + SystemInfo.graphicsMemorySize +
            " System memory: " + SystemInfo.systemMemorySize);
        // SystemInfo reports sizes in megabytes, and the two are summed. For example, 256 graphics
        // plus 700 system is 956, which is below 1024, so the low-memory spec is chosen. Holders
        // of the old Current keep the old instance.
        if (SystemInfo.graphicsMemorySize + SystemInfo.systemMemorySize < 1024)
        {
            current = new DeviceSpecLowMemory();
        }
        else
        {
            current = new DeviceSpecHighMemory();
        }
    }
}
