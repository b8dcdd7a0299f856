using System;
using UnityEngine;

/// <summary>
/// Places miniatures on this tabletop and, in a game, on the other players' tabletops through RPCs that carry the
/// photon view ID the miniature was given, so that it is the same miniature everywhere. Removes and locks likewise.
/// Spawns and removes are buffered, so that players who join later get the miniatures on the table.
/// </summary>
public class SpawnerBehaviour : MyQueuedRPCsPhotonView, ISpawner {
	/// <summary>
	/// Photon finds the receiving method by name, so each name must match its [RPC] method below.
	/// </summary>
	private const string RPCNameLockOnNetwork = "LockOnNetwork";
	private const string RPCNameRemoveOnNetwork = "RemoveOnNetwork";
	private const string RPCNameSpawnOnNetwork = "SpawnOnNetwork";

	// The miniature the scene holds as a template: MiniatureReactor instantiates it for every miniature placed.
	public Transform MiniaturePrefab;

	private IMiniatureReactor miniatureReactor;
	private IMultiplayerInfo multiplayer;
	private ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue;
	
	// Called by MonoBehaviour.
	void Start () {
		base.Start();
	}
	
	
	// Called by Unity.
	void Update() {
		base.Update();
	}
	
	// The camera and the model factory are those the miniatures are built with; MiniatureReactor holds what it needs of them.
	public void InitForConstruction(ICameraController cameraController, IMiniatureReactor miniatureReactor, IModelFactory modelFactory, IMultiplayerInfo multiplayer, ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue) {
		this.miniatureReactor = miniatureReactor;
		this.multiplayer = multiplayer;
		this.tabletopControllerQueue = tabletopControllerQueue;
	}
	
	
	
	/*
     *  Lock
     */
	
	public void LockMiniature(IMiniature mini, bool locked) {
		int photonViewID = mini.PhotonViewID;
		Lock(photonViewID, locked);
		// The change is applied locally first and sent only in a game. Locks use Others, not
		// OthersBuffered, so a later joiner gets no lock RPCs.
		if (multiplayer.IsInGame) {
			this.EnqueueRPC(RPCNameLockOnNetwork, PhotonTargets.Others, new object[] {photonViewID, locked});
		}
	}
	
	[RPC]
	private void LockOnNetwork(int photonViewID, bool locked) {
		Lock(photonViewID, locked);
	}
	
	private void Lock(int photonViewID, bool locked) {
		// Lock, remove and spawn all go through the tabletop controller queue, so each change
		// waits behind work queued earlier.
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.Lock(photonViewID, locked, tc, onComplete);
		});
	}
	
	
	
	/*
     *  Remove
     */
	
	public void RemoveMiniature(IMiniature mini) {
		int photonViewID = mini.PhotonViewID;
		Remove(photonViewID);
		if (multiplayer.IsInGame) {
			// The removal is buffered like the spawn, so a player who joins later gets both and
			// ends without the miniature.
			this.EnqueueRPC(RPCNameRemoveOnNetwork, PhotonTargets.OthersBuffered, new object[] {photonViewID});
		}
	}
	
	[RPC]
	private void RemoveOnNetwork(int photonViewID) {
		Remove(photonViewID);
	}
	
	private void Remove(int photonViewID) {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.RemoveAsync(photonViewID, tc, onComplete);
		});
	}
	
	
	
	/*
     *  Spawn
     */
	
	public void SpawnMiniature(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked) {
		Spawn(position, rotation, photonID, assetID, size, escapedName, invisible, locked);
		if (multiplayer.IsInGame) {
			// The order must match SpawnOnNetwork. The Guid travels as a string and is parsed back
			// there.
			this.EnqueueRPC(RPCNameSpawnOnNetwork, PhotonTargets.OthersBuffered, new object[] {position, rotation, photonID, assetID.ToString(), size, escapedName, invisible, locked});
		}
	}
	
	[RPC]
	private void SpawnOnNetwork(Vector3 position, Quaternion rotation, int photonID, string assetID, int size, string escapedName, bool invisible, bool locked) {
		Spawn(position, rotation, photonID, new Guid(assetID), size, escapedName, invisible, locked);
	}
	
	// A miniature already on this tabletop with the same view ID is left as it is.
	private void Spawn(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked) {
		tabletopControllerQueue.Enqueue((ITabletopController tc, System.Action onComplete) => {
			miniatureReactor.AddAsync(position, rotation, photonID, assetID, size, escapedName, invisible, locked, tc, onComplete);
		});
	}
}
