/*
 * Read-only miniature data (colour, position, rotation, size category), with label members and
 * equality against other IMiniatureInfo values.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface IMiniatureInfo : IEquatable<IMiniatureInfo>, ILabelledObject, ILabelledObjectEditable
    {
        CuratedColour Colour { get; }
        Vector3 Position { get; }
        Quaternion Rotation { get; }
        int SizeCategory { get; }
    }
}
