/*
 * Wrapped map rectangle game object with grid and visibility flags.
 */
using ZalraDor;

public interface IMapRect : IGameObjectWrapper, IHasGameObjectWrapper
{
	bool Gridded { get; set; }
	bool Visible { get; set; }
}
