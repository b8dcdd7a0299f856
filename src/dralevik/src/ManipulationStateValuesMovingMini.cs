/*
 * Carries a drag's press-down point, a latest point that starts out equal to it, and a deadline
 * 300 ms after creation. The moving-mini state uses these on release to recognise a short tap.
 */
using System;
using UnityEngine;

public class ManipulationStateValuesMovingMini : ManipulationStateValues
{
    public ManipulationStateValuesMovingMini(ManipulationStateValues state, Vector2 pressDownPoint) : base(state)
    {
        PressDownPoint = pressDownPoint;
        LastScreenPoint = PressDownPoint;
        ShortPressThreshold = DateTime.Now.AddMilliseconds((Int64)300);
    }
    public Vector2 LastScreenPoint { get; set; }
    public Vector2 PressDownPoint { get; private set; }
    public DateTime ShortPressThreshold { get; private set; }
}
