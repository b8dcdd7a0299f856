/*
 * Draws a toolbar button from skin custom styles and tracks a single touch or left-mouse press
 * across frames with a three-state machine, instead of relying on GUI.Button. OnGUI must be called
 * every frame. It returns true on the frame when a press that began inside the rect, and never
 * left it, is released. The active style shows while such a press is held.
 */
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class TopmostButton
{
    /// <summary>
    /// PressOutOfBounds absorbs a press that started outside or slid out, so that press cannot
    /// trigger until it is fully released.
    /// </summary>
    enum eButtonState
    {
        Idle,
        PressOutOfBounds,
        PressDownInside,
    }

    private eButtonState buttonState;
    private int normalStyleIndex;
    private int activeStyleIndex;
    private GUIContent textContent;

    public TopmostButton(int normalStyleIndex, int activeStyleIndex, string text)
    {
        this.normalStyleIndex = normalStyleIndex;
        this.activeStyleIndex = activeStyleIndex;
        this.buttonState = eButtonState.Idle;
        this.textContent = new GUIContent("<color=#bf8b66>" + text + "</color>");
    }

    public bool OnGUI(Rect position)
    {
        bool noManipulationsWereContained = false;

        int currentStyleIndex = normalStyleIndex;
        // empty button
        Vector2 buttonPosition = Vector2.zero;
        bool buttonPressIsPresent = false;
        bool inside = false;

        if (Input.touchCount == 1)
        {
            buttonPosition = Input.touches[0].position;
            buttonPressIsPresent = true;
        }
        else if (Input.GetMouseButton(0))
        {
            buttonPosition = Input.mousePosition;
            buttonPressIsPresent = true;
        }

        if (buttonPressIsPresent)
        {
            // The screen press is converted to GUI space through GUIViewController before it is
            // tested against position.
            inside = position.Contains(GUIViewController.GUISpacePointFromScreenPoint(buttonPosition));
        }

        switch(buttonState)
        {
            case eButtonState.PressDownInside:
                {
                    currentStyleIndex = activeStyleIndex;

                    if (buttonPressIsPresent)
                    {
                        if (!inside)
                        {
                            // Sliding out cancels the press, and coming back inside later does not
                            // arm it again.
                            buttonState = eButtonState.PressOutOfBounds;
                        }
                    }
                    else
                    {
                        // A release from the armed state is the activation. No position is checked
                        // because no press exists on this frame.
                        buttonState = eButtonState.Idle;
                        noManipulationsWereContained = true;
                    }
                }
                break;
            case eButtonState.PressOutOfBounds:
                {
                    if (!buttonPressIsPresent)
                    {
                        buttonState = eButtonState.Idle;
                    }
                }
                break;
            default:
                {
                    // From Idle, a new press arms the button only if it lands inside.
                    if (buttonPressIsPresent)
                    {
                        if (inside)
                        {
                            buttonState = eButtonState.PressDownInside;
                        }
                        else
                        {
                            buttonState = eButtonState.PressOutOfBounds;
                        }
                    }
                }
                break;
        }

        GUI.Box(position, string.Empty, GUI.skin.customStyles[currentStyleIndex]);

        // text
        GUIStyle textStyle = GUI.skin.customStyles[35];
        Vector2 textSize = textStyle.CalcSize(this.textContent);
        textSize.y = GUISpec.Current.ButtonHeight;
        // Centres the text in a ToolbarButtonSize-wide span from the left edge rather than across
        // position's width; text wider than that gets a negative margin.
        float horizontalMargin = (GUISpec.Current.ToolbarButtonSize - textSize.x)/2f;
        float xPos = position.xMin + horizontalMargin;
        Rect textRect = new Rect(xPos, position.yMin, textSize.x, GUISpec.Current.ToolbarButtonSize);
        GUI.Label(textRect, this.textContent, textStyle);

        return noManipulationsWereContained;
    }

    private bool NoSinglePress()
    {
        return !(Input.touchCount == 1 || Input.GetMouseButton(0));
    }
}
