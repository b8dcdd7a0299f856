/// <summary>
/// Tracks miniature and map textures, with a Downloading flag; Update returns an
/// ISceneTextureLoader rather than void.
/// </summary>
public interface ISceneTextureLoader
{
	bool Downloading { get; }

	void Add(IMiniature mini);
	void Clear();
	void Remove(IMiniature mini);
	void ReplaceMap(ReplaceMapEventArgs mapArgs);
	ISceneTextureLoader Update();
}
