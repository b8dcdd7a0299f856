using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

namespace DraleVik
{
    /// <summary>
    /// Long-press popover state machine: hold still for 0.7 s to start emerging, and by 1.0 s it is
    /// fully popped; moving too far or releasing early clears it.
    /// </summary>
    public class PopoverViewController : IPopoverViewController
    {
        protected enum ePopoverState
        {
            Idle,
            WaitingToEmerge,
            Emerging,
            Popped,
            PoppedAndReadyForInput,
            Dismissing,
            DismissingWaitingForNextFrame,
        }

        private const float PopoverStartEmergingSeconds = 0.7f;
        private const float PopoverFinishEmergingSeconds = 1.0f;
        /// <summary>
        /// Example: on a 1000 pixel tall screen, a press may stray just under 30 pixels.
        /// </summary>
        public const float PopoverMovementThresholdOfScreen = 0.03f;    // how much can the press stray from the origin before dismissing popover?

        public event GUIEventHandler PopoverCompletedEvent;
        public event GUIEventHandler PopoverClearedEvent;

        private int framesAfterDismissal;
        private float movementThreshold;
        private Vector2 movementThresholdOrigin;
        private float startTime;
        private Vector2 drawOrigin;

        private float completeness;

        protected ePopoverState popoverState;
        private IPoppedOverViewController parent;
        protected IPopoverView view;

        public bool IsPopped
        {
            get
            {
                switch (popoverState)
                {
                case ePopoverState.Popped:
                case ePopoverState.PoppedAndReadyForInput:
                    return true;
                default:
                    return false;
                }
            }
        }

        public PopoverViewController(IPopoverView view, IPoppedOverViewController parent)
        {
            this.parent = parent;
            // Measured once from Screen.height at construction, so later resolution changes do not
            // update it.
            movementThreshold = Screen.height * PopoverMovementThresholdOfScreen;
            this.view = view;

            Clear();
        }

        /// <summary>
        /// Returns to the state in which the popover is not acknowledging touches other than to initiate the popping process.
        /// </summary>
        public void Clear()
        {
			SafeDebug.Log("PopoverViewController.Clear()");

            framesAfterDismissal = 0;
            popoverState = ePopoverState.Idle;
            completeness = 0.0f;
            drawOrigin = Vector2.zero;
            movementThresholdOrigin = Vector2.zero;
            startTime = Time.time;
            // Clear always gives input back to the parent, undoing what popping disabled.
            parent.UserInteractionIsEnabled = true;

            if (PopoverClearedEvent != null)
            {
                PopoverClearedEvent(this, EventArgs.Empty);
            }
        }

        public void OnGUI(bool pressIsForPopping)
        {
            // See whether any kind of press is present: it could be a mouse press or a single touch
            bool pressIsPresent = false;
            Vector2 pressPosition = Vector2.zero;
            // Exactly one touch counts; with two or more touches, only a held left mouse button
            // counts as a press.
            if (Input.touchCount == 1)
            {
                pressIsPresent = true;
                pressPosition = Input.touches[0].position;
            }
            else if (Input.GetMouseButton(0))
            {
                pressIsPresent = true;
                pressPosition = Input.mousePosition;
            }

            // startTime is reset when a press begins in Idle, so elapsed measures how long this
            // press has been held.
            float elapsed = Time.time - startTime;

            switch (popoverState)
            {
            case ePopoverState.WaitingToEmerge:
                completeness = 0.0f;
                
                if (pressIsForPopping && pressIsPresent && PressIsWithinMovementThreshold(pressPosition))
                {
                    if (elapsed > PopoverStartEmergingSeconds)
                    {
                        popoverState = ePopoverState.Emerging;
                    }
                    
                    drawOrigin = GUIViewController.GUISpacePointFromScreenPoint(pressPosition);
                }
                else
                {
                    Clear();
                }
                break;

            case ePopoverState.Emerging:
                if (pressIsForPopping && pressIsPresent && PressIsWithinMovementThreshold(pressPosition))
                {
                    // Maps 0.7 s to 0 and 1.0 s to 1; for example, 0.85 s held gives 0.5.
                    completeness = (elapsed - PopoverStartEmergingSeconds) / (PopoverFinishEmergingSeconds - PopoverStartEmergingSeconds);
                    completeness = Mathf.Min(1.0f, Mathf.Max(0.0f, completeness));

                    if (elapsed > PopoverFinishEmergingSeconds)
                    {
                        popoverState = ePopoverState.Popped;
                        // Parent input is disabled only once the popover is fully popped, and it
                        // is re-enabled in Clear.
                        parent.UserInteractionIsEnabled = false;
						movementThresholdOrigin = pressPosition;    // set the new origin when the animation has finished
                    }

                    drawOrigin = GUIViewController.GUISpacePointFromScreenPoint(pressPosition);
                }
                else
                {
                    Clear();
                }
                break;

            case ePopoverState.Popped:
                completeness = 1.0f;

                if (pressIsPresent)
                {
                    // If the press remains relatively still then it was a down-press, which means we
                    // go through a process in which we track its ascension in the event that the popover view does not acknowledge it as an up-press.
                    if (PressIsWithinMovementThreshold(pressPosition))
                    {
                        // Fires every frame that the still press stays down, not just once.
                        if (PopoverCompletedEvent != null)
                        {
                            PopoverCompletedEvent(this, EventArgs.Empty);
                        }
                    }
                    else // otherwise, if it's moved a lot, we just remove the popover
                    {
                        Clear();
                    }
                }
                else
                {
                    // Only a release leads to the input-ready state, so the opening press itself
                    // is never read as a press on the popover.
                    popoverState = ePopoverState.PoppedAndReadyForInput;
                }
                break;

            case ePopoverState.PoppedAndReadyForInput:
                completeness = 1.0f;

                if (pressIsPresent)
                {
                    // If the press is off the popover then dismiss it, otherwise continue with input handling
                    if (!view.PopoverRect(drawOrigin, completeness).Contains(GUIViewController.GUISpacePointFromScreenPoint(pressPosition)))
                    {
                        completeness = 0.0f;
                        // A press outside the popover waits in Dismissing until it is lifted.
                        popoverState = ePopoverState.Dismissing;
                    }
                }
                break;

            case ePopoverState.Dismissing:
                completeness = 0.0f;

                if (!pressIsPresent)
                {
                    popoverState = ePopoverState.DismissingWaitingForNextFrame;
                    framesAfterDismissal = 0;
                }
                break;

            case ePopoverState.DismissingWaitingForNextFrame:
                completeness = 0.0f;

				SafeDebug.Log("ePopoverState.DismissingWaitingForNextFrame");

                // Clearing waits until Update has counted at least one frame, so the parent
                // regains input no earlier than the frame after release.
                if (!pressIsPresent && framesAfterDismissal > 0)
                {
                    Clear();
                }
                break;

            default:    // typically the Idle state
                completeness = 0.0f;

                if (pressIsForPopping && pressIsPresent)
                {
                    startTime = Time.time;
                    popoverState = ePopoverState.WaitingToEmerge;
					// The threshold origin starts at the first press point and is moved to the
					// press position once fully popped.
					movementThresholdOrigin = pressPosition;
                }
                break;
            }

            // DrawPopover returning true asks for dismissal; the popover is drawn only while
            // completeness is above zero, so never in Idle, WaitingToEmerge or the dismissal
            // states.
            if (completeness > 0.0f && view.DrawPopover(drawOrigin, completeness))
            {
                popoverState = ePopoverState.Dismissing;
            }
        }

        public void Update()
        {
            if (popoverState == ePopoverState.DismissingWaitingForNextFrame)
            {
                ++framesAfterDismissal;
            }
        }

        // if the press is staying in the same place then that counts as being a part of the popping process. otherwise no.
        private bool PressIsWithinMovementThreshold(Vector2 currentPress)
        {
			// The comparison is strictly less than, so a press exactly at the threshold distance
			// counts as moved.
			bool pressIsWithinThreshold = (Vector2.Distance(movementThresholdOrigin, currentPress) < movementThreshold);
            return pressIsWithinThreshold;
        }

        // Called by inheriting classes that manage their parents' events
        public void OnParentViewWillDisappear()
        {
            // When the parent view disappears we need to clean up. In particular, we may be subscribed to events on the parent view controller's view.

            UnsubscribeFromAllEvents();
        }
        
        // There are opportunities for overrider subclasses -- used by the MapsViewController to manage view events
        protected virtual void UnsubscribeFromAllEvents()
        {

        }
    }
}
