using UnityEngine;

namespace DraleVik
{
    public partial class ManipulationState
    {
        // Sizes of the arrays that take the screen points of one- and two-point gestures.
        protected const int Max_One = 1;
        protected const int Max_Two = 2;

        /// <summary>
        /// Where the ray from the main camera through the screen point meets the ground (y = 0), as (x, z).
        /// </summary>
        protected bool GroundCoordFromScreenPoint(Vector2 screenPoint, out Vector2 ground)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPoint);
            float distance;
            if (groundPlane.Raycast(ray, out distance))
            {
                Vector3 point = ray.GetPoint(distance);
                ground = new Vector2(point.x, point.z);
                return true;
            }
            ground = Vector2.zero;
            return false;
        }
    }
}
