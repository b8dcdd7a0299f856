/// <summary>
/// Exposes one flag, IsBusy.
/// </summary>
public interface ISyncInfo
{
	bool IsBusy { get; }
}
