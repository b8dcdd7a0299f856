/*
 * Adds an Enqueue overload for TabletopControllerAction to the info-only queue.
 */
using ZalraDor;

public interface ITabletopQueue : ITabletopInfoQueue
{
	#region Methods
	void Enqueue(TabletopQueue.TabletopControllerAction task);
	#endregion
}
