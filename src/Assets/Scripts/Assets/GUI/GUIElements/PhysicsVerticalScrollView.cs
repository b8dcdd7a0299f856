/*
 * Wraps an immediate-mode GUI scroll view with drag scrolling and momentum for a single touch or
 * the left mouse button. Each frame, Update moves scrollPosition by the vertical drag and keeps a
 * smoothed velocity. After release, that velocity keeps scrolling and shrinks by a fixed friction
 * every frame. Begin and End must bracket the content drawn in OnGUI. Begin also records the
 * drag-sensitive area and the screen-relative friction that Update reads.
 */
using System;
using UnityEngine;

public class PhysicsVerticalScrollView
{
    /// <summary>
    /// Friction per frame as a fraction of screen height. On a 1000-pixel-high screen, Begin sets
    /// it to 9 pixels per frame.
    /// </summary>
    private const float FrictionOfScreenHeight = 0.009f;
    /// <summary>
    /// Sets the weight of the velocity moving average: each new delta counts for one third and the
    /// previous average for two thirds.
    /// </summary>
    private const float MovingAverageFrames = 3f;
    private bool pressWasPresent;
    private Vector2 previousPressPosition = Vector2.zero;
    /// <summary>
    /// This is the scroll area without the vertical scrollbar, in GUI coordinates. It stays
    /// zero-sized until Begin runs, so no drag can start before then.
    /// </summary>
    private Rect withoutScrollbar = new Rect(0, 0, 0, 0);
    private float friction = 10.0f;

    protected float averageVelocity;
    protected bool userInteractionIsEnabled;
    protected Vector2 scrollPosition = Vector2.zero;

    public PhysicsVerticalScrollView()
    {
        userInteractionIsEnabled = true;
    }

    public Vector2 ScrollPosition
    {
        get { return scrollPosition; }
    }

    public float CurrentVelocity
    {
        get { return averageVelocity; }
    }

    public bool UserInteractionIsEnabled
    {
        set { userInteractionIsEnabled = value; }
    }

    public void Begin(Rect position, Rect viewRect)
    {
        // BeginScrollView returns the offset after any scrollbar interaction, so scrollbar and
        // drag scrolling share this one value.
        scrollPosition = GUI.BeginScrollView(position, scrollPosition, viewRect);
        withoutScrollbar = new Rect(position.x, position.y, position.width - GUI.skin.verticalScrollbar.fixedWidth, position.height);

        friction = Screen.height * FrictionOfScreenHeight;
    }

    public void End()
    {
        GUI.EndScrollView();
    }

    public void Update()
    {
        Vector2 currentPosition = Vector2.zero;
        bool pressIsPresent = false;
        bool scrolledThisFrame = false;

        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            currentPosition = touch.position;
            pressIsPresent = true;
        }
        else if(Input.GetMouseButton(0))
        {
            currentPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            pressIsPresent = true;
        }


        if (pressIsPresent)
        {
            if (userInteractionIsEnabled)
            {
                // Input positions have their origin at the screen bottom and GUI rects at the top,
                // so y is flipped before the containment test.
                Vector2 currentPositionBottomOrigin = new Vector2(currentPosition.x, Screen.height - currentPosition.y);
                bool pressIsInMainView = withoutScrollbar.Contains(currentPositionBottomOrigin);

                // Once a drag has started it continues outside the area. The first frame of a
                // press inside the area only records its position without moving.
                if (pressIsInMainView || pressWasPresent)
                {
                    scrolledThisFrame = true;

                    if (pressWasPresent)
                    {
                        // Screen y grows upward, so dragging up 12 pixels adds 12 to the offset
                        // and the content follows the finger.
                        float inverseScrollDelta = currentPosition.y - previousPressPosition.y;

                        scrollPosition.y += inverseScrollDelta;

                        // On a change of direction the average restarts from the new delta, so
                        // momentum never carries the old direction.
                        if ((inverseScrollDelta >= 0f && averageVelocity < 0f) || (inverseScrollDelta <= 0f && averageVelocity > 0f))
                        {
                            averageVelocity = inverseScrollDelta;
                        }
                        else
                        {
                            float averageKeepJudger = inverseScrollDelta;

                            // Example: an average of 6 and a delta of 9 give 9/3 + 6*2/3 = 7.
                            averageVelocity = (averageKeepJudger / MovingAverageFrames) + (averageVelocity * (MovingAverageFrames - 1f) / MovingAverageFrames);
                        }
                    }
                }
            }

            previousPressPosition = currentPosition;
        }

        if (!scrolledThisFrame)
        {
            // Trace with velocity 20 and friction 9. The first frame reduces it to 11 and scrolls
            // 11. The next reduces it to 2 and scrolls 2. After that the else branch scrolls the
            // last 2 and stops.
            if (Mathf.Abs(averageVelocity) > friction)
            {
                averageVelocity -= Mathf.Sign(averageVelocity) * friction;
                scrollPosition.y += averageVelocity;
            }
            else
            {
                scrollPosition.y += averageVelocity;
                averageVelocity = 0;
            }
        }

        // The next frame applies a delta only if this frame also counted as scrolling.
        pressWasPresent = scrolledThisFrame;
    }
}
