/*
 * Sends map and fog of war changes as queued Photon RPCs, either to all other players or to one
 * given player, and hands each received RPC to FogOfWarMultiplayerInternal together with the
 * shared FogOfWarMultiplayerState. Init must run before any send or receive, since both fields
 * stay null until then. Lists of areas and squares are split into groups, one RPC per group.
 * Received reveals can make the state start WaitAfterRevealToProcessCo, which then polls the state
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a map replacement and the fog of war edits to the other players of the game (Elsewhere) or to one player who
/// has just joined (ToPlayer), and applies on this tabletop those it receives from the GM.
/// Many areas or squares are sent in bundles small enough for one RPC each (see FogOfWarMultiplayerState).
/// </summary>
public class MapSpawnerBehaviour : MyQueuedRPCsPhotonView, IMapSpawner {
	/// <summary>
	/// Each name equals an [RPC] method below, which Photon looks up by name on the receiving side;
	/// renaming a method means changing its constant too.
	/// </summary>
	private const string RPCNameHideAllOnNetwork = "HideAllOnNetwork";
	private const string RPCNameHideGridOnNetwork = "HideGridOnNetwork";
	private const string RPCNameReplaceMapOnNetwork = "ReplaceMapOnNetwork";
	private const string RPCNameRevealAllOnNetwork = "RevealAllOnNetwork";
	private const string RPCNameRevealAreasOnNetwork = "RevealAreasOnNetwork";
	private const string RPCNameRevealGridOnNetwork = "RevealGridOnNetwork";
	private const string RPCNameRevealGridsOnNetwork = "RevealGridsOnNetwork";

	private FogOfWarMultiplayerInternal fogOfWarMultiplayerI;
	private FogOfWarMultiplayerState state;
	
	// Called by MonoBehaviour.
	void Start () {
		base.Start();
	}
	
	
	// Called by Unity.
	void Update() {
		base.Update();
	}
	
	public void Init(IGameAuthority gameAuthority, IFogOfWarReactor fogOfWarReactor, ZalraDor.IAsyncQueue<ITabletopController> tabletopControllerQueue, ZalraDor.ITimeWrapper time) {
		// The state gets a callback that starts the waiting coroutine on this behaviour, so the
		// state decides when deferred reveal processing begins.
		state = new FogOfWarMultiplayerState(fogOfWarReactor, gameAuthority, () => StartCoroutine(WaitAfterRevealToProcessCo()), tabletopControllerQueue, time);
		fogOfWarMultiplayerI = new FogOfWarMultiplayerInternal(state);
	}
	
	
	
	/*
     *  Map
     */
	
	public void SpawnMapElsewhere(ReplaceMapEventArgs rm) {
		// Others leaves out this client and is not buffered, so a player who joins later gets the
		// map only through SpawnMapToPlayer.
		this.EnqueueRPC(RPCNameReplaceMapOnNetwork, PhotonTargets.Others, ReplaceMapParameters(rm));
	}
	
	public void SpawnMapToPlayer(ReplaceMapEventArgs rm, PhotonPlayer player) {
		this.EnqueueRPC(RPCNameReplaceMapOnNetwork, player, ReplaceMapParameters(rm));
	}
	
	private object[] ReplaceMapParameters(ReplaceMapEventArgs rm) {
		// The order must match ReplaceMapOnNetwork's parameters; the Guid goes as its string form,
		// which the receiver takes as a string.
		return new object[] {rm.AssetID.ToString(), rm.Offset, rm.Size, rm.EscapedName};
	}
	
	[RPC]
	private void ReplaceMapOnNetwork(string assetID, Vector2 offset, float size, string escapedName) {
		fogOfWarMultiplayerI.ReplaceMapFromNetwork(assetID, offset, size, escapedName, state);
	}
	
	
	
	/*
     *  Hide
     */
	
	public void FogOfWarHideAllElsewhere() {
		this.EnqueueRPC(RPCNameHideAllOnNetwork, PhotonTargets.Others, new object[0]);
	}
	
	public void FogOfWarHideAllToPlayer(PhotonPlayer player) {
		this.EnqueueRPC(RPCNameHideAllOnNetwork, player, new object[0]);
	}
	
	public void FogOfWarHideGridElsewhere(Vector3 position) {
		this.EnqueueRPC(RPCNameHideGridOnNetwork, PhotonTargets.Others, new object[] {position});
	}
	
	[RPC]
	private void HideAllOnNetwork() {
		fogOfWarMultiplayerI.HideAllFromNetwork(state);
	}
	
	[RPC]
	private void HideGridOnNetwork(Vector3 position) {
		fogOfWarMultiplayerI.HideGridFromNetwork(position, state);
	}
	
	
	
	/*
     *  Reveal
     */
	
	public void FogOfWarRevealAllElsewhere() {
		this.EnqueueRPC(RPCNameRevealAllOnNetwork, PhotonTargets.Others, new object[0]);
	}
	
	public void FogOfWarRevealAreasElsewhere(List<Rect> areas) {
		// For example, if AreaGroups splits the areas into three groups, three RPCs go out, each
		// carrying one group flattened by AreaParams into the float array that
		// RevealAreasOnNetwork takes.
		foreach (List<Rect> group in fogOfWarMultiplayerI.AreaGroups(areas, state)) {
			this.EnqueueRPC(RPCNameRevealAreasOnNetwork, PhotonTargets.Others, new object[] {fogOfWarMultiplayerI.AreaParams(group, state)});
		}
	}
	
	public void FogOfWarRevealGridElsewhere(Vector3 position) {
		this.EnqueueRPC(RPCNameRevealGridOnNetwork, PhotonTargets.Others, new object[] {position});
	}
	
	public void FogOfWarRevealGridsElsewhere(Vector3[] positions) {
		// The group array is wrapped as the single RPC argument, matching RevealGridsOnNetwork's
		// one Vector3[] parameter.
		foreach (Vector3[] group in fogOfWarMultiplayerI.GridPositionGroups(positions, state)) {
			this.EnqueueRPC(RPCNameRevealGridsOnNetwork, PhotonTargets.Others, new object[] {group});
		}
	}
	
	public void FogOfWarRevealRegionsElsewhere(Regions regions) {
		// Areas go first, then squares, as separate RPC streams.
		FogOfWarRevealAreasElsewhere(regions.Areas);
		FogOfWarRevealGridsElsewhere(regions.Positions.ToArray());
	}
	
	public void FogOfWarRevealGridToPlayer(Vector3 position, PhotonPlayer player) {
		this.EnqueueRPC(RPCNameRevealGridOnNetwork, player, new object[] {position});
	}
	
	public void FogOfWarRevealGridsToPlayer(Vector3[] positions, PhotonPlayer player) {
		foreach (Vector3[] group in fogOfWarMultiplayerI.GridPositionGroups(positions, state)) {
			this.EnqueueRPC(RPCNameRevealGridsOnNetwork, player, new object[] {group});
		}
	}
	
	public void FogOfWarRevealRegionsToPlayer(Regions regions, PhotonPlayer player) {
		// Same grouping as FogOfWarRevealAreasElsewhere, aimed at one player, since there is no
		// separate areas-to-player method.
		foreach (List<Rect> group in fogOfWarMultiplayerI.AreaGroups(regions.Areas, state)) {
			this.EnqueueRPC(RPCNameRevealAreasOnNetwork, player, new object[] {fogOfWarMultiplayerI.AreaParams(group, state)});
		}
		FogOfWarRevealGridsToPlayer(regions.Positions.ToArray(), player);
	}
	
	[RPC]
	private void RevealAllOnNetwork() {
		fogOfWarMultiplayerI.RevealAllFromNetwork(state);
	}
	
	[RPC]
	private void RevealAreasOnNetwork(float[] areaParams) {
		fogOfWarMultiplayerI.RevealAreasFromNetwork(areaParams, state);
	}
	
	[RPC]
	private void RevealGridOnNetwork(Vector3 position) {
		fogOfWarMultiplayerI.RevealGridFromNetwork(position, state);
	}
	
	[RPC]
	private void RevealGridsOnNetwork(Vector3[] positions) {
		fogOfWarMultiplayerI.RevealGridsFromNetwork(positions, state);
	}
	
	
	
	// Reveals of many areas or squares are processed once no further reveal has come for a moment.
	private IEnumerator WaitAfterRevealToProcessCo() {
		// The flag is checked before the first wait, so nothing runs if it is already false; after
		// each frame the body runs, and the loop ends once the state clears the flag.
		while (state.WaitingAfterRevealToProcess) {
			yield return null;
			fogOfWarMultiplayerI.ProcessIfNoSubsequestRevealCoBody(state);
		}
	}
}
