/*
 * Camera position and up vector, world-to-screen projection, and a CameraMoved event.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface ICameraInfo
    {
        event Action CameraMoved;
        Vector3 Position { get; }
        Vector3 Up { get; }
        Vector3 WorldToScreenPoint(Vector3 worldPosition);
    }
}
