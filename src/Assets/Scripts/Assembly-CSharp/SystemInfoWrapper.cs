using UnityEngine;

/// <summary>
/// Reaches UnityEngine.SystemInfo through ISystemInfo.
/// </summary>
public class SystemInfoWrapper : ISystemInfo
{
    public SystemInfoWrapper() { }

    public string DeviceUniqueIdentifier
    {
        // Read from Unity on every access; nothing is cached here.
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
}
