/*
 * Makes miniature position and rotation writable and adds SetPositionLocally beside the Position
 * setter. Clockwise and anticlockwise turns each take an IRules instance.
 */
using System;
using UnityEngine;
using DraleVik;

namespace ZalraDor
{
    public interface IMiniaturePositionable : IEquatable<IMiniatureInfo>, ILabelledObject, ILabelledObjectEditable, IMiniatureInfo
    {
        new Vector3 Position { get; set; }
        new Quaternion Rotation { get; set; }
        void SetPositionLocally(Vector3 position);
        void TurnAntiClockwise(IRules rules);
        void TurnClockwise(IRules rules);
    }
}
