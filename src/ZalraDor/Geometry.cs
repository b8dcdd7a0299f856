using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Plane geometry helpers.
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// True when the circle and the square (an axis-aligned rect) share some area; touching at the edge is not overlapping.
        /// </summary>
        public static bool CircleOverlapsSquare(Vector2 centre, float radius, Rect square)
        {
            // The point of the square nearest to the centre.
            float nearestX = Mathf.Clamp(centre.x, square.xMin, square.xMax);
            float nearestY = Mathf.Clamp(centre.y, square.yMin, square.yMax);
            float dx = centre.x - nearestX;
            float dy = centre.y - nearestY;
            return (dx * dx) + (dy * dy) < radius * radius;
        }
    }
}
