/// <summary>
/// Multiplayer miniature calls in which bulk removal uses Photon view IDs, not IMiniature
/// references.
/// </summary>
public interface IMiniatureMultiplayerBehaviour
{
	void Lock(IMiniature mini, bool locked);
	void RemoveAll();
	void RemoveMany(int[] viewIDs);
	void Rename(IMiniature mini, string name);
}
