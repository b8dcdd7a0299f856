/*
 * Passes Unity's renderer visibility callbacks on to the two actions given to Init, and reports
 * the renderer's current visibility through IsVisible. Because of the null checks, callbacks that
 * arrive before Init are ignored.
 */
using System;
using UnityEngine;

public interface IVisibilityTracker {
	void Init(Action onBecameInvisible, Action onBecameVisible);
	Boolean IsVisible {get;}
}
public class VisibilityTrackerBehaviour : MonoBehaviour, IVisibilityTracker {
	Action onBecameInvisible;
	Action onBecameVisible;
	
	public Boolean IsVisible {
		get {
			return renderer.isVisible;
		}
	}
	
	void Start() {
	}
	
	public void Init(Action onBecameInvisible, Action onBecameVisible) {
		this.onBecameInvisible = onBecameInvisible;
		this.onBecameVisible = onBecameVisible;
	}
	
	// Called by Unity.
	void OnBecameInvisible() {
		if (onBecameInvisible != null) {
			onBecameInvisible();
		}
	}
	    
	// Called by Unity.
	void OnBecameVisible() {
		if (onBecameVisible != null) {
			onBecameVisible();
		}
	}
}
