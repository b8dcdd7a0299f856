/*
 * Unity component that drives the visible side of a view controller. Init subscribes to the
 * controller's transition events, and each event starts a matching transition that either shifts
 * the Container's RectTransform offsets or shows or hides the container at once. Finishing a
 * transition in enables user interaction and reports OnViewTransitionInFinished. Finishing a
 * transition out hides the container, reports OnViewTransitionOutFinished and drops the last
 * subscription. Starting a transition out removes the transition handlers, so a view that is
 * leaving ignores further requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalraDor;

public class ViewBehaviour : MonoBehaviour, IViewBehaviour
{
	/// <summary>
	/// Offsets in RectTransform units: views enter from 10 units away and leave by moving 20.
	/// </summary>
	const float AnimateInDistance = 10.0f;
	const float AnimateOutDistance = 20.0f;

	/// <summary>
	/// Length in seconds of every animated transition, in and out.
	/// </summary>
	const float AnimationPeriod = 0.2f;

	public GameObject Container;
	public UnityEngine.UI.CanvasScaler Scaler;

	/// <summary>
	/// True while waiting beneath a leaving view. This transition has no animation of its own and
	/// ends when the previous controller reports that it has finished going out.
	/// </summary>
	bool transitioningInBeneath;

	public bool HasFinishedTransitioningIn { get; private set; }
	public bool HasFinishedTransitioningOut { get; private set; }
	public bool UserInteractionEnabled { get; set; }

	protected IGUIMaker guiMaker;
	protected IGUIUtils vl;

	protected bool resized;

	private IVisualOnlyViewController visualOnlyViewController;

	/// <summary>
	/// Coroutines requested while inactive. OnEnable starts them in the order they were queued.
	/// </summary>
	protected Queue<IEnumerator> pendingCoroutines = new Queue<IEnumerator>();

	protected void Start()
	{
	}

	float lastScreenHeight;
	float lastScreenWidth;

	public void Update()
	{
		// The stored size starts at zero, so the first call sets resized unless the screen reports
		// zero size. resized is never cleared in this class.
		if (lastScreenHeight != Screen.height || lastScreenWidth != Screen.width)
		{
			resized = true;
			lastScreenHeight = Screen.height;
			lastScreenWidth = Screen.width;
		}
	}

	public void LateUpdate()
	{
	}

	/// <summary>
	/// StartCoroutine cannot run on an inactive object, so requests made in the meantime wait in
	/// the queue until the component is enabled.
	/// </summary>
	void OnEnable()
	{
		while (pendingCoroutines.Count > 0)
		{
			StartCoroutine(pendingCoroutines.Dequeue());
		}
	}

	public void OnGUI()
	{
		// Empty.
	}

	/// <summary>
	/// Must run before any transition, since it stores the controller that the finish callbacks
	/// report to. User interaction stays disabled until a transition in completes.
	/// </summary>
	public virtual void Init(IVisualOnlyViewController visualOnlyViewController, IGUIMaker guiMaker, IGUIUtils guiUtils)
	{
		this.guiMaker = guiMaker;
		vl = guiUtils;
		this.visualOnlyViewController = visualOnlyViewController;

		HasFinishedTransitioningIn = false;
		HasFinishedTransitioningOut = false;
		transitioningInBeneath = false;
		UserInteractionEnabled = false;

		visualOnlyViewController.PreviousViewControllerHasFinishedTransitionOutEvent += OnPreviousViewControllerHasFinishedTransitionOut;
		visualOnlyViewController.StartTransitionInFromBottomEvent += OnStartTransitionInFromBottom;
		visualOnlyViewController.StartTransitionInBeneathEvent += OnStartTransitionInBeneath;
		visualOnlyViewController.StartTransitionInFromRightEvent += OnStartTransitionInFromRight;
		visualOnlyViewController.StartTransitionInInstantEvent += OnStartTransitionInInstant;
		visualOnlyViewController.StartTransitionOutBeneathEvent += OnStartTransitionOutBeneath;
		visualOnlyViewController.StartTransitionOutToBottomEvent += OnStartTransitionOutToBottom;
		visualOnlyViewController.StartTransitionOutToRightEvent += OnStartTransitionOutToRight;
		visualOnlyViewController.StartTransitionOutInstantEvent += OnStartTransitionOutInstant;
		visualOnlyViewController.UserInteractionEnabledEvent += OnUserInteractionEnabled;
	}

	DateTime animationStartTime;
	Vector2 animationDestination;
	Vector2 animationOrigin;

	/// <summary>
	/// Elapsed wall-clock time is measured from animationStartTime. The square root gives an
	/// ease-out: a quarter of the way through the period t is 0.5, so the container is already
	/// halfway from animationOrigin to zero.
	/// </summary>
	IEnumerator AnimateInCo()
	{
		RectTransform rect = Container.GetComponent<RectTransform>();

		// Slow out
		float t = 0;
		while (t < 1.0f)
		{
			float secondsElapsed = (float)(DateTime.Now - animationStartTime).TotalSeconds;
			t = secondsElapsed / AnimationPeriod;
			t = Mathf.Sqrt(t);
			rect.offsetMax = Vector2.Lerp(animationOrigin, Vector2.zero, t);
			// Copying the value to offsetMin moves the whole rect without changing its size.
			rect.offsetMin = rect.offsetMax;

			yield return null;
		}
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;

		OnFinishedTransitionIn();
	}

	/// <summary>
	/// Ease-in: t*0.5 + t*t*0.5 moves at half speed at the start and 1.5 times speed at the end.
	/// Halfway through the period, the container has covered 0.375 of the distance to
	/// animationDestination.
	/// </summary>
	IEnumerator AnimateOutCo()
	{
		RectTransform rect = Container.GetComponent<RectTransform>();

		// Slow in
		float t = 0;
		while (t < 1.0f)
		{
			float secondsElapsed = (float)(DateTime.Now - animationStartTime).TotalSeconds;
			t = secondsElapsed / AnimationPeriod;
			t = t * 0.5f + t * t * 0.5f;
			rect.offsetMax = Vector2.Lerp(Vector2.zero, animationDestination, t);
			rect.offsetMin = rect.offsetMax;

			yield return null;
		}
		OnFinishedTransitionOut();
		Container.SetActive(false);
		// Offsets return to zero after hiding, so a later transition in starts from the resting
		// position.
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;
	}

	void FinishedTransitionInBeneath()
	{
		transitioningInBeneath = false;

		OnFinishedTransitionIn();
	}

	void OnStartTransitionInBeneath()
	{
		StartTransitionInBeneath();
	}

	void OnStartTransitionInFromBottom()
	{
		StartTransitionInFromBottom();
	}

	void OnStartTransitionInFromRight()
	{
		StartTransitionInFromRight();
	}

	void OnStartTransitionInInstant()
	{
		StartTransitionInInstant();
	}

	void OnStartTransitionOutBeneath()
	{
		StartTransitionOutBeneath();
	}

	void OnStartTransitionOutInstant()
	{
		StartTransitionOutInstant();
	}

	void OnStartTransitionOutToBottom()
	{
		StartTransitionOutToBottom();
	}

	void OnStartTransitionOutToRight()
	{
		StartTransitionOutToRight();
	}

	protected virtual void OnFinishedTransitionIn()
	{
		SafeDebug.Log("ViewBehaviour.OnFinishedTransitionIn() for " + GetType());
		UserInteractionEnabled = true;
		HasFinishedTransitioningIn = true;
		visualOnlyViewController.OnViewTransitionInFinished();
	}

	protected virtual void OnFinishedTransitionOut()
	{
		Container.SetActive(false);
		HasFinishedTransitioningOut = true;
		visualOnlyViewController.OnViewTransitionOutFinished();
		UnsubscribeFromAllEvents();
	}

	protected virtual void OnPreviousViewControllerHasFinishedTransitionOut()
	{
		// Only a view that is coming in beneath acts on this event. Other views ignore it.
		if (transitioningInBeneath)
		{
			FinishedTransitionInBeneath();
		}
	}

	protected virtual void OnStartedTransitionIn()
	{
		UserInteractionEnabled = false;
	}

	/// <summary>
	/// All transition handlers are removed here. The previous-controller event stays subscribed
	/// until UnsubscribeFromAllEvents runs at the end of the transition out.
	/// </summary>
	protected virtual void OnStartedTransitionOut()
	{
		UserInteractionEnabled = false;
		visualOnlyViewController.StartTransitionInBeneathEvent -= OnStartTransitionInBeneath;
		visualOnlyViewController.StartTransitionInFromBottomEvent -= OnStartTransitionInFromBottom;
		visualOnlyViewController.StartTransitionInFromRightEvent -= OnStartTransitionInFromRight;
		visualOnlyViewController.StartTransitionInInstantEvent -= OnStartTransitionInInstant;
		visualOnlyViewController.StartTransitionOutBeneathEvent -= OnStartTransitionOutBeneath;
		visualOnlyViewController.StartTransitionOutToBottomEvent -= OnStartTransitionOutToBottom;
		visualOnlyViewController.StartTransitionOutToRightEvent -= OnStartTransitionOutToRight;
		visualOnlyViewController.StartTransitionOutInstantEvent -= OnStartTransitionOutInstant;
		visualOnlyViewController.UserInteractionEnabledEvent -= OnUserInteractionEnabled;
	}

	protected virtual void OnUserInteractionEnabled(bool enabled)
	{
		UserInteractionEnabled = enabled;
	}

	protected void OnViewControllerFinishedTransitionOut()
	{
		OnFinishedTransitionOut();
	}

	/// <summary>
	/// Shows the container at once but leaves it non-interactive. It finishes through
	/// OnPreviousViewControllerHasFinishedTransitionOut.
	/// </summary>
	public virtual void StartTransitionInBeneath()
	{
		transitioningInBeneath = true;
		Container.SetActive(true);
		OnStartedTransitionIn();
	}

	public virtual void StartTransitionInFromBottom()
	{
		SafeDebug.Log("ViewBehaviour.StartTransitionInFromBottom()");
		Container.SetActive(true);

		animationStartTime = DateTime.Now;

		RectTransform rect = Container.GetComponent<RectTransform>();

		OnStartedTransitionIn();
		// Without a RectTransform there is nothing to animate, so the transition completes at
		// once.
		if (rect != null)
		{
			// Starts 10 units lower. Only offsetMax is set here, and offsetMin follows on the
			// coroutine's first step.
			rect.offsetMax = new Vector2(0, -AnimateInDistance);
			animationDestination = Vector2.zero;
			animationOrigin = new Vector2(0, -AnimateInDistance);
			StartCoroutine(AnimateInCo());
		}
		else
		{
			OnFinishedTransitionIn();
		}
	}

	/// <summary>
	/// Has no animation: the start and finish callbacks run in the same call.
	/// </summary>
	public virtual void StartTransitionInFromLeft()
	{
		Container.SetActive(true);
		OnStartedTransitionIn();
		OnFinishedTransitionIn();
	}

	public virtual void StartTransitionInFromRight()
	{
		Container.SetActive(true);

		animationStartTime = DateTime.Now;

		RectTransform rect = Container.GetComponent<RectTransform>();

		OnStartedTransitionIn();
		if (rect != null)
		{
			animationDestination = Vector2.zero;
			animationOrigin = new Vector2(AnimateInDistance, 0);
			rect.offsetMax = animationOrigin;
			rect.offsetMin = animationOrigin;
			StartCoroutine(AnimateInCo());
		}
		else
		{
			OnFinishedTransitionIn();
		}
	}

	public virtual void StartTransitionInInstant()
	{
		Container.SetActive(true);
		OnStartedTransitionIn();
		OnFinishedTransitionIn();
	}

	public virtual void StartTransitionOutBeneath()
	{
		// A zero destination means the view stays in place for the animation period and is then
		// hidden.
		animationDestination = Vector2.zero;
		animationStartTime = DateTime.Now;
		OnStartedTransitionOut();
		StartCoroutine(AnimateOutCo());
	}
		
	public virtual void StartTransitionOutToBottom()
	{
		animationDestination = new Vector2(0, -AnimateOutDistance);
		animationStartTime = DateTime.Now;
		OnStartedTransitionOut();
		StartCoroutine(AnimateOutCo());
	}

	public virtual void StartTransitionOutToLeft()
	{
		Container.SetActive(false);
		OnStartedTransitionOut();
		OnFinishedTransitionOut();
	}

	public virtual void StartTransitionOutToRight()
	{
		animationDestination = new Vector2(AnimateOutDistance, 0);
		animationStartTime = DateTime.Now;
		OnStartedTransitionOut();
		StartCoroutine(AnimateOutCo());
	}

	public virtual void StartTransitionOutInstant()
	{
		Container.SetActive(false);
		OnStartedTransitionOut();
		OnFinishedTransitionOut();
	}

	protected void SetToolbarFromLeftActive(Vector2 idealLeftTop, GameObject toolbar, bool active)
	{
		toolbar.SetActive(active);
		if (active)
		{
			RectTransform rect = toolbar.GetComponentInChildren<RectTransform>();

			vl.SetToolbarVerticalFromLeftPosition(rect, idealLeftTop);
		}
	}

	/// <summary>
	/// Starts the coroutine now if the component is active and enabled, and otherwise queues it for
	/// OnEnable.
	/// </summary>
	protected void StartCoroutineIfAndWhenEnabled(IEnumerator coroutine)
	{
		if (this.isActiveAndEnabled)
		{
			StartCoroutine(coroutine);
		}
		else
		{
			pendingCoroutines.Enqueue(coroutine);
		}
	}

	/// <summary>
	/// Removes the one subscription that OnStartedTransitionOut leaves in place. It is called at
	/// the end of OnFinishedTransitionOut.
	/// </summary>
	public virtual void UnsubscribeFromAllEvents()
	{
		visualOnlyViewController.PreviousViewControllerHasFinishedTransitionOutEvent -= OnPreviousViewControllerHasFinishedTransitionOut;
	}
}
