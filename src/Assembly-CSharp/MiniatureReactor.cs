/*
 * Creates, locks, removes and renames miniatures on the tabletop, and keeps their labels in step.
 * MiniatureReactor is a facade that forwards each call to MiniatureReactorInternal, along with the
 * shared MiniatureReactorState of dependencies built in its constructor. Every operation receives
 * the tabletop controller and an onComplete callback. It either calls onComplete itself or hands
 * it to the last asynchronous call it makes. Lock changes are raised by the internal class and
 * raised again through the facade's own LockChanged event.
 */
using System;
using Photon;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public interface IMiniatureReactor {
	event Action<Guid, bool> LockChanged;
	void AddAsync(Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete);
	void Lock(Guid guid, bool locked, ITabletopController tabletopController, Action onComplete);
	void Lock(int viewID, bool locked, ITabletopController tabletopController, Action onComplete);
	void RemoveAllAsync(ITabletopController tabletopController, Action onComplete);
	void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete);
	void RemoveAsync(int photonViewID, ITabletopController tabletopController, Action onComplete);
	void RemoveMany(List<IMiniature> minis, ITabletopController tabletopController, Action onComplete);
	void RemoveMany(int[] viewIDs, ITabletopController tabletopController, Action onComplete);
	void RenameAsync(Guid guid, string escapedName, ITabletopController tabletopController, Action onComplete);
	void RenameAsync(int photonViewID, string escapedName, ITabletopController tabletopController, Action onComplete);
	void RepositionLabels(ITabletopController tabletopController, Action onComplete);
}
public class MiniatureReactor : IMiniatureReactor {
	private MiniatureReactorInternal miniatureReactorI;
	private MiniatureReactorState state;
	/// <summary>
	/// Kept only to pass on to new miniatures in AddAsync.
	/// </summary>
	private AsyncQueue<ITabletopController> tabletopQueue;

	/// <summary>
	/// Called after the miniature has been remotely locked or unlocked.
	/// This is an event because there could be other UI components
	/// that subscribe to it.
	/// </summary>
	public event Action<Guid, bool> LockChanged;

	
	public MiniatureReactor(ILabelReactor labelReactor, IMiniatureFogOfWar miniatureFogOfWar, Transform miniaturePrefab, IModelFactory modelFactory, IMultiplayerManager multiplayer, AsyncQueue<ITabletopController> tabletopQueue) 
	{
		this.tabletopQueue = tabletopQueue;
		state = new MiniatureReactorState(labelReactor, miniatureFogOfWar, miniaturePrefab, modelFactory, multiplayer);
		miniatureReactorI = new MiniatureReactorInternal(state);

		// Relays lock events from the internal class through OnLockChanged, so subscribers to this
		// class's LockChanged hear about them.
		miniatureReactorI.LockChanged += new Action<Guid, bool>(OnLockChanged);
	}
	
	public void AddAsync (Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked, ITabletopController tabletopController, Action onComplete) {
		ZalraDor.SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactor.AddAsync()");
		miniatureReactorI.Add(position, rotation, photonID, assetID, size, escapedName, invisible, locked, tabletopQueue, tabletopController, onComplete, state);
	}
	
	public void Lock(Guid guid, bool locked, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.Lock(guid, locked, tabletopController, onComplete, state);
	}
	
	public void Lock(int viewID, bool locked, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.Lock(viewID, locked, tabletopController, onComplete, state);
	}
	
	/// <summary>
	/// Forwards only when something has subscribed, since invoking a null delegate would throw.
	/// </summary>
	private void OnLockChanged(Guid id, bool locked) {
		if (LockChanged != null) {
			LockChanged(id, locked);
		}
	}
	
	public void RemoveAllAsync(ITabletopController tabletopController, Action onComplete) {
		ZalraDor.SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactor.RemoveAllAsync()");
		miniatureReactorI.RemoveAllAsync(tabletopController, onComplete, state);
	}
	
	public void RemoveAsync(IMiniature mini, ITabletopController tabletopController, Action onComplete) {
		ZalraDor.SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactor.RemoveAsync(mini)");
		miniatureReactorI.Remove(mini, tabletopController, onComplete, state);
	}
	
	public void RemoveAsync(int photonViewID, ITabletopController tabletopController, Action onComplete) {
		ZalraDor.SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactor.RemoveAsync(photonViewID)");
		miniatureReactorI.Remove(photonViewID, tabletopController, onComplete, state);
	}
	
	public void RemoveMany(List<IMiniature> minis, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.RemoveMany(minis, tabletopController, onComplete, state);
	}

	public void RemoveMany (int[] viewIDs, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.RemoveMany(viewIDs, tabletopController, onComplete, state);
	}

	public void RenameAsync(Guid guid, string escapedName, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.Rename(guid, escapedName, tabletopController, onComplete, state);
	}
	
	public void RenameAsync(int photonViewID, string escapedName, ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.Rename(photonViewID, escapedName, tabletopController, onComplete, state);
	}
	
	public void RepositionLabels(ITabletopController tabletopController, Action onComplete) {
		miniatureReactorI.RepositionLabels(tabletopController, onComplete, state);
	}
}

public class MiniatureReactorInternal {
	public event Action<Guid, bool> LockChanged;
	
	/// <summary>
	/// The state is not kept here; every method receives it as its last argument instead.
	/// </summary>
	public MiniatureReactorInternal(MiniatureReactorState state) {
	}
	
	/// <summary>
	/// Builds a miniature for photonID only if the tabletop has none with that view ID. If one
	/// exists, onComplete is called and nothing is built, so a repeated add does nothing. A new
	/// miniature is set up, added to the tabletop and only then made visible, and onComplete is
	/// handed to that visibility call.
	/// </summary>
	public void Add (Vector3 position, Quaternion rotation, int photonID, Guid assetID, int size, string escapedName, bool invisible, bool locked, IAsyncQueue<ITabletopController> tabletopControllerQueue, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		tabletopController.MiniatureExistsAsync(photonID, (bool exists) => {
			if(exists == false) {
				Transform miniTransform = MonoBehaviour.Instantiate(
					state.MiniaturePrefab, 
					position, 
					rotation
				) as Transform;
				
				MiniatureBehaviour miniBehaviour = miniTransform.GetComponentInChildren<MiniatureBehaviour>();
				// The Guid is generated on whichever client runs Add, so copies of one miniature
				// on different clients get different Guids; only the photon view ID matches across
				// clients.
				Guid guid = Guid.NewGuid();
				miniBehaviour.PhotonViewID = photonID;
				state.ModelFactory.CreateMiniature(
					miniBehaviour, 
					size, 
					null,
					assetID,
					guid,
					invisible,
					state.Multiplayer,
					escapedName
				);
				
				// Here we must instantiate the miniature's behaviour
				// while it's invisibility is set appropriately, so
				// we do it in InitSecondary(). InitSecondary() also
				// sets locked.
				miniBehaviour.InitSecondary(
					state.MiniatureFogOfWar,
					state.LabelReactor,
					invisible,
					locked,
					tabletopControllerQueue
				);
				
				tabletopController.AddMiniatureAsync(
					miniBehaviour,
					() => {
						// Visibility is switched on only once the tabletop has finished adding the
						// miniature.
						miniBehaviour.SetVisibilityAsync(true, tabletopController, onComplete);
					}
				);
			}
			else {
				onComplete();
			}
		});
	}

	/// <summary>
	/// If no miniature has this Guid, nothing changes and no event fires, but onComplete is still
	/// called so the caller's chain continues.
	/// </summary>
	public void Lock(Guid guid, bool locked, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		IMiniature mini;
		
		if(tabletopController.TryGetMiniature(guid, out mini)) {
			mini.Locked = locked;
			if (LockChanged != null) {
				// The event reports the value read back from the miniature after the assignment.
				LockChanged(mini.Guid, mini.Locked);
			}
		}
		
		onComplete();
	}
	
	/// <summary>
	/// Same as the Guid overload, but looks the miniature up by photon view ID, which is the form
	/// that arrives over the network.
	/// </summary>
	public void Lock(int viewID, bool locked, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		IMiniature mini;
		
		if(tabletopController.TryGetMiniature(viewID, out mini)) {
			mini.Locked = locked;
			if (LockChanged != null) {
				LockChanged(mini.Guid, mini.Locked);
			}
		}
		
		onComplete();
	}

	public void Remove(IMiniature mini, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactorInternal.Remove(mini)");
		// The label is removed synchronously, before the miniature itself; the miniature's removal
		// finishes by calling onComplete.
		state.LabelReactor.Remove(mini.Guid, tabletopController);
		tabletopController.RemoveAsync(mini, onComplete);
	}
	
	public void Remove(int photonViewID, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactorInternal.Remove(photonViewID)");
		IMiniature mini;
		// The label can only be reached through the miniature's Guid, so it is removed only when
		// the view ID resolves, while the tabletop removal below is requested either way.
		if(tabletopController.TryGetMiniature(photonViewID, out mini)) {
			state.LabelReactor.Remove(mini.Guid, tabletopController);
		}

		tabletopController.RemoveMiniatureAsync(photonViewID, onComplete);
	}
	
	/// <summary>
	/// Fetches the current list of miniatures first, then removes them one after another through
	/// the private RemoveMany.
	/// </summary>
	public void RemoveAllAsync (ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		SafeDebug.Log(SafeDebug.eRichTextColour.normal, "MiniatureReactorInternal.RemoveAll()");
		tabletopController.GetMiniaturesAsync ((List<IMiniature> minis) => {
			RemoveMany(minis, 0, tabletopController, onComplete, state);
		});
	}
	
	public void RemoveMany(List<IMiniature> minis, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		RemoveMany(minis, 0, tabletopController, onComplete, state);
	}
	
	/// <summary>
	/// Unknown view IDs are skipped. For example, with [5, 9, 12] where 9 is not on the tabletop,
	/// this builds a list of the miniatures for 5 and 12 and removes only those two. An empty array
	/// reaches onComplete at once.
	/// </summary>
	public void RemoveMany(int[] miniViewIDs, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		int numIDs = miniViewIDs.Length;
		List<IMiniature> minis = new List<IMiniature>(numIDs);

		for (int i = 0; i < numIDs; ++i) {
			IMiniature mini;
			if (tabletopController.TryGetMiniature (miniViewIDs[i], out mini)) {
				minis.Add (mini);
			}
		}

		RemoveMany(minis, 0, tabletopController, onComplete, state);
	}
	
	/// <summary>
	/// Removes minis[index] and continues from its completion callback with index + 1, so each
	/// removal starts only after the previous one has finished. With two miniatures, index 0
	/// removes the first, its callback runs index 1, and that callback runs index 2, which equals
	/// Count and calls onComplete. An empty list calls onComplete straight away.
	/// </summary>
	private void RemoveMany(List<IMiniature> minis, int index, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		if(index < minis.Count) {
			IMiniature mini = minis[index];
			
			state.LabelReactor.Remove(mini.Guid, tabletopController);
			
			tabletopController.RemoveAsync(mini, () => {
				RemoveMany (minis, index + 1, tabletopController, onComplete, state);
			});
		}
		else {
			onComplete();
		}
	}
	
	/// <summary>
	/// Changes the label text on the miniature, then asks the label reactor to refresh that Guid so
	/// the shown label picks up the new text. onComplete runs whether or not the miniature was
	/// found.
	/// </summary>
	public void Rename(Guid guid, string escapedName, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		IMiniature mini;
		if(tabletopController.TryGetMiniature(guid, out mini)) {
			SafeDebug.Log("MiniatureReactorInternal.Rename() mini found.");
			mini.EscapedLabelText = escapedName;
			state.LabelReactor.Refresh(guid);
		}
		onComplete();
	}
	
	/// <summary>
	/// Resolves the view ID to the miniature's Guid and reuses the Guid overload, which then makes
	/// the onComplete call. When the ID is unknown, onComplete is called here instead, so it runs
	/// once on either path.
	/// </summary>
	public void Rename(int photonViewID, string escapedName, ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		IMiniature mini;
		if(tabletopController.TryGetMiniature(photonViewID, out mini)) {
			Rename(mini.Guid, escapedName, tabletopController, onComplete, state);
		}
		else {
			onComplete();
		}
	}
	
	/// <summary>
	/// Label repositioning is left entirely to the label reactor, which also receives onComplete.
	/// </summary>
	public void RepositionLabels(ITabletopController tabletopController, Action onComplete, MiniatureReactorState state) {
		state.LabelReactor.MovedAsync(tabletopController, onComplete);
	}
}

/// <summary>
/// Holds the dependencies shared by every MiniatureReactorInternal method; they are set once in the
/// constructor and are only readable from outside.
/// </summary>
public class MiniatureReactorState {
	public MiniatureReactorState(ILabelReactor labelReactor, IMiniatureFogOfWar miniatureFogOfWar, Transform miniaturePrefab, IModelFactory modelFactory, IMultiplayerManager multiplayer) {
		this.LabelReactor = labelReactor;
		this.MiniatureFogOfWar = miniatureFogOfWar;
		this.MiniaturePrefab = miniaturePrefab;
		this.ModelFactory = modelFactory;
		this.Multiplayer = multiplayer;
	}
	
	public IMiniatureFogOfWar MiniatureFogOfWar {get; private set;}
	public Transform MiniaturePrefab {get; private set;}
	public ILabelReactor LabelReactor {get; private set;}
	public IModelFactory ModelFactory {get; private set;}
	public IMultiplayerManager Multiplayer {get; private set;}
}
