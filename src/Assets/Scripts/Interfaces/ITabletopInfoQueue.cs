/*
 * Takes TabletopQueue.TabletopControllerInfoAction tasks through Enqueue.
 */
using ZalraDor;

public interface ITabletopInfoQueue
{
	#region Methods
	void Enqueue(TabletopQueue.TabletopControllerInfoAction task);
	#endregion
}
