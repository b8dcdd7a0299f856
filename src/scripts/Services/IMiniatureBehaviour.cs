/*
 * Miniature on the tabletop that combines the positionable, info and label contracts and exposes
 * its GameObject.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface IMiniatureBehaviour : IEquatable<IMiniatureInfo>, ILabelledObject, ILabelledObjectEditable, IMiniatureInfo, IMiniaturePositionable
    {
        GameObject GameObject { get; }
    }
}
