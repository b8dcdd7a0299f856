/*
 * Moves toward a write-only destination one frame delta at a time, returning a bool; Stop halts
 * the move.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface IMiniatureMover
    {
        Vector3 Destination { set; }
        bool MoveTowardDestination(float deltaTime);
        void Stop();
    }
}
