/// <summary>
/// Supplies icon character strings; the progress icons are methods, not properties.
/// </summary>
public interface IGUIMaker
{
	string CharacterExclamationCircle { get; }
	string CharacterUser { get; }
	string CharacterUsers { get; }

	string CharacterDownloading();
	string CharacterSpinner();
	string CharacterSyncing();
}
