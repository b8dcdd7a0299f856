/*
 * Walks a miniature in a straight line toward a destination at a fixed 3 units per second, one
 * step per call. Setting Destination starts or redirects the walk; MoveTowardDestination is then
 * called each frame with the elapsed time, and Stop ends the walk where it is.
 */
using UnityEngine;

namespace ZalraDor
{
    public class MiniatureMover : IMiniatureMover
    {
        protected const float TurningSpeed = 360f;
        protected const float WalkingSpeed = 3f;
        protected const float AngleEpsilon = 1f;
        protected const float PositionSqEpsilon = 0.00001f;

        private Vector3 destination;
        protected ILabelManager labelManager;
        protected IMiniaturePositionable mini;
        private bool moving;

        public MiniatureMover(ILabelManager labelManager, IMiniaturePositionable mini)
        {
            this.labelManager = labelManager;
            this.mini = mini;
        }

        public virtual Vector3 Destination
        {
            set
            {
                destination = value;
                moving = true;
            }
        }

        public virtual bool MoveTowardDestination(float deltaTime)
        {
            if (!moving)
            {
                return false;
            }

            var position = mini.Position;
            var remainingVector = destination - position;
            float distanceRemaining = remainingVector.magnitude;
            var distanceToTravel = WalkingSpeed * deltaTime;

            // If this step would overshoot, the mini lands exactly on the destination and the walk
            // ends; e.g. 0.02 s covers 0.06 units, so with 0.05 left it snaps there and returns
            // false.
            if (distanceToTravel > distanceRemaining)
            {
                mini.Position = destination;
                moving = false;
                return false;
            }

            var directionToTravel = remainingVector.normalized;
            var nextPosition = position + directionToTravel * distanceToTravel;
            mini.Position = nextPosition;

            return true;
        }

        public void OnDestroy()
        {
        }

        public void Stop()
        {
            moving = false;
        }
    }
}
