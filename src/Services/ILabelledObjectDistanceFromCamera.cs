/*
 * Pairs a labelled object with its screen position, which Update recomputes from camera info, and
 * makes such pairs comparable for ordering.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface ILabelledObjectDistanceFromCamera : IComparable<ILabelledObjectDistanceFromCamera>
    {
        ILabelledObject Labelled { get; }
        Vector3 ScreenPosition { get; }
        void Update(ICameraInfo cameraInfo);
    }
}
