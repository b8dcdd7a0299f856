/*
 * Anything carrying a label: Guid, visibility, colour, escaped text, and a bottom-centre anchor
 * computed from the camera's up vector.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface ILabelledObject
    {
        Guid Guid { get; }
        bool IsVisible { get; }
        Color32 LabelColour { get; }
        string EscapedLabelText { get; }
        Vector3 LabelBottomCentrePosition(Vector3 cameraUp);
    }
}
