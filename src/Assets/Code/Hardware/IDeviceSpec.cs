/// <summary>
/// Texture sizes the device can afford.
/// </summary>
public interface IDeviceSpec
{
    int MapSize { get; }
    int MiniaturePortraitSize { get; }
    bool UseMediumSizedTextures { get; }
}
