/*
 * Runs tasks for the tabletop controller on one queue, and also accepts tasks written against the
 * narrower controller-info and labelled-objects views. Each such task is wrapped in a controller
 * task that passes the same controller through, so all three kinds go through the same queue.
 */
using System;
using ZalraDor;

public class TabletopQueue : AsyncQueue<ITabletopController>, IAsyncQueue<ITabletopControllerInfo>, IAsyncQueue<ITabletopLabelledObjects> {
	public TabletopQueue(ITabletopController tabletopController, ISubFrameTaskQueue subFrameTaskQueue) : base(tabletopController, subFrameTaskQueue) {
	}
	
	public void Enqueue(AsyncQueue<ITabletopControllerInfo>.AsyncQueueAction task) {
		Enqueue (new AsyncQueue<ITabletopController>.AsyncQueueAction ((ITabletopController tc, Action onComplete) => {
			task(tc, onComplete);
		}));
	}
	
	public void Enqueue(AsyncQueue<ITabletopLabelledObjects>.AsyncQueueAction task) {
		Enqueue (new AsyncQueue<ITabletopController>.AsyncQueueAction ((ITabletopController tc, Action onComplete) => {
			task(tc, onComplete);
		}));
	}
	
	public delegate void TabletopControllerAction(ITabletopController tabletopController, Action onComplete);
	public delegate void TabletopControllerInfoAction(ITabletopControllerInfo tabletopControllerInfo, Action onComplete);
}
