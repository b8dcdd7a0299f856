/// <summary>
/// Supplies the device's unique identifier string.
/// </summary>
public interface ISystemInfo
{
	string DeviceUniqueIdentifier { get; }
}
