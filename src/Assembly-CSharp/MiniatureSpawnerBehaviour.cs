/*
 * Groups the miniature reactor and the tabletop controller queue into one state object, alongside
 * an RPC name constant and a class that is constructed from that state.
 */
using ZalraDor;


public class MiniatureSpawnerInternal {
	public MiniatureSpawnerInternal(MiniatureSpawnerState state) {
	}

	public void LockAsync(int photonViewID, bool locked, MiniatureSpawnerState state) {
	}
}

public class MiniatureSpawnerState {
	public const string RPCNameLockMiniatureOnNetwork = "LockMiniatureOnNetwork";

	public MiniatureSpawnerState(IMiniatureReactor miniatureReactor, IAsyncQueue<ITabletopController> tabletopQueue) {
		MiniatureReactor = miniatureReactor;
		TabletopQueue = tabletopQueue;
	}
	
	public IMiniatureReactor MiniatureReactor {get; private set;}
	public IAsyncQueue<ITabletopController> TabletopQueue {get; private set;}

	public void Lock(int photonViewID) {
	}
}
