/*
 * Sends miniature lock, remove-all, remove-many and rename requests to the other players over
 * Photon, and runs each one on the local tabletop when it arrives. Each public method enqueues a
 * named RPC that carries photon view IDs. On the other clients, the matching [RPC] handler puts a
 * task on the tabletop controller queue, and that task passes the controller and its completion
 * callback to the miniature reactor.
 */
using UnityEngine;

public interface IMiniatureMultiplayerBehaviour {
	void Init(IMiniatureReactor miniatureReactor, ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue);
	void Lock(IMiniature mini, bool locked);
	void RemoveAll();
	void RemoveMany (int[] viewIDs);
	void Rename(IMiniature mini, string name);
}
public class MiniatureMultiplayerBehaviour : MyQueuedRPCsPhotonView, IMiniatureMultiplayerBehaviour {
	/// <summary>
	/// Each name matches a handler method below, because Photon finds the RPC to run by method
	/// name; renaming one without the other breaks the call.
	/// </summary>
	private const string RPCNameLockOnNetwork = "LockOnNetwork";
	private const string RPCNameRemoveAllOnNetwork = "RemoveAllOnNetwork";
	private const string RPCNameRemoveManyOnNetwork = "RemoveManyOnNetwork";
	private const string RPCNameRenameOnNetwork = "RenameOnNetwork";

	private IMiniatureReactor miniatureReactor;
	private ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue;
	
	// Called by MonoBehaviour.
	void Start () {
		base.Start();
	}
	
	
	// Called by Unity.
	void Update() {
		base.Update();
	}
	
	/// <summary>
	/// Every handler below dereferences both fields, so this must run before the first RPC is
	/// received.
	/// </summary>
	public void Init(IMiniatureReactor miniatureReactor, ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue) {
		this.miniatureReactor = miniatureReactor;
		this.tabletopControllerQueue = tabletopControllerQueue;
	}
	
	
	
	/*
     *  Lock
     */
	
	public void Lock(IMiniature mini, bool locked) {
		// PhotonTargets.Others leaves out the sending client. The view ID is sent instead of the
		// miniature because the receiving side looks the miniature up by that ID.
		this.EnqueueRPC(RPCNameLockOnNetwork, PhotonTargets.Others, new object[] {mini.PhotonViewID, locked});
	}
	
	[RPC]
	private void LockOnNetwork(int photonViewID, bool locked) {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.Lock(photonViewID, locked, tc, onComplete);
		});
	}
	
	
	
	/*
     *  Remove
     */
	public void RemoveAll() {
		this.EnqueueRPC(RPCNameRemoveAllOnNetwork, PhotonTargets.Others, new object[0]);
	}
	
	[RPC]
	private void RemoveAllOnNetwork() {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.RemoveAllAsync(tc, onComplete);
		});
	}
	
	public void RemoveMany (int[] viewIDs) {
		// The array is wrapped as the single element of the argument array, so it arrives as the
		// one int[] parameter of RemoveManyOnNetwork.
		this.EnqueueRPC(RPCNameRemoveManyOnNetwork, PhotonTargets.Others, new object[] {viewIDs});
	}
	
	[RPC]
	private void RemoveManyOnNetwork(int[] viewIDs) {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.RemoveMany(viewIDs, tc, onComplete);
		});
	}
	
	
	
	/*
     *  Rename
     */
	public void Rename(IMiniature mini, string name) {
		this.EnqueueRPC(RPCNameRenameOnNetwork, PhotonTargets.Others, new object[] {mini.PhotonViewID, name});
	}
	
	[RPC]
	private void RenameOnNetwork(int photonViewID, string name) {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.RenameAsync(photonViewID, name, tc, onComplete);
		});
	}
}
