/*
 * Wrapped map grid game object with grid and visibility flags.
 */
using ZalraDor;

public interface IMapGrid : IGameObjectWrapper, IHasGameObjectWrapper
{
	bool Gridded { get; set; }
	bool Visible { get; set; }
}
