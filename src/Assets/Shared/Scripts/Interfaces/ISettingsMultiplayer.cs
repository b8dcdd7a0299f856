/// <summary>
/// Connects settings with the multiplayer manager through a single Init call.
/// </summary>
public interface ISettingsMultiplayer
{
	void Init(ISettings settings, IMultiplayerManager multiplayer);
}
