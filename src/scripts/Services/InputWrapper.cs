/*
 * Wraps input reads: mouse position, buttons and scroll wheel, touch count and touches, and an
 * alternate-button flag.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface IInputWrapper
    {
        bool GetAlternateButton { get; }
        UnityEngine.Vector2 MousePosition { get; }
        int TouchCount { get; }
        UnityEngine.Touch[] Touches { get; }

        float GetMouseScrollWheel();
        bool GetMouseButton(int button);
    }
}
