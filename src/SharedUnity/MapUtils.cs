/*
 * Grid arithmetic for placing miniatures: snapping positions to grid points or cell centres by
 * size, mapping a map area onto ground texture coordinates, and listing which unit squares a round
 * base overlaps. Every method is static and keeps no state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Extensions;

namespace ZalraDor
{
    public static class MapUtils
    {
        public static Vector3 NearestGridPosition(Vector3 point, eGridType gridType)
        {
            // Floors each axis to the grid corner below, e.g. (2.7, 0.3, -1.2) becomes (2, 0, -2).
            var position = new Vector3(Mathf.Floor(point.x), Mathf.Floor(point.y), Mathf.Floor(point.z));
            return position;
        }

        public static Vector3 NearestSnapLocation(IMiniatureInfo mini, eGridType gridType)
        {
            var miniPosition = mini.Position;
            var evenNumberedSize = mini.SizeCategory % 2 == 0;
            float x, z;
            // Size 0 snaps to a half-unit lattice offset by a quarter: x 1.1 becomes 0.25 + 0.5 ×
            // round(1.7) = 1.25. Even sizes snap to whole numbers and odd sizes to half-integers,
            // so x 2.2 gives 2 or 2.5. Height is set to 0.
            if (mini.SizeCategory == 0)
            {
                x = 0.25f + 0.5f * Mathf.Round((miniPosition.x - 0.25f) *2);
                z = 0.25f + 0.5f * Mathf.Round((miniPosition.z - 0.25f) *2);
            }
            else if (evenNumberedSize)
            {
                x = Mathf.Round(miniPosition.x);
                z = Mathf.Round(miniPosition.z);
            }
            else
            {
                x = 0.5f + Mathf.Round(miniPosition.x - 0.5f);
                z = 0.5f + Mathf.Round(miniPosition.z - 0.5f);
            }
            var position = new Vector3(x, 0, z);
            return position;
        }

        /// <summary>
        /// Same rules as NearestSnapLocation, but taking a raw position and size and keeping its y.
        /// </summary>
        public static Vector3 NearestSnapLocationAtSameHeight(Vector3 position, int sizeCategory)
        {
            var evenNumberedSize = sizeCategory % 2 == 0;
            float x, z;
            if (sizeCategory == 0)
            {
                x = 0.25f + 0.5f * Mathf.Round((position.x - 0.25f) * 2);
                z = 0.25f + 0.5f * Mathf.Round((position.z - 0.25f) * 2);
            }
            else if (evenNumberedSize)
            {
                x = Mathf.Round(position.x);
                z = Mathf.Round(position.z);
            }
            else
            {
                x = 0.5f + Mathf.Round(position.x - 0.5f);
                z = 0.5f + Mathf.Round(position.z - 0.5f);
            }

            var snapPosition = new Vector3(x, position.y, z);
            return snapPosition;
        }

        public static Vector3 NearestSnapLocationInSizedGrid(Vector3 position, int sizeInSquares)
        {
            // Divides space into cells sizeInSquares wide, then puts x and z at the cell centre
            // and y on the cell floor. Example: size 2 and (3.2, 1.5, -0.4) give cells (1, 0, -1)
            // and the result (3, 0, -1).
            var doublePosition = position / sizeInSquares;
            var flooredX = Mathf.Floor(doublePosition.x);
            var flooredY = Mathf.Floor(doublePosition.y);
            var flooredZ = Mathf.Floor(doublePosition.z);
            var halfInSquares = sizeInSquares * 0.5f;
            var x = (flooredX * sizeInSquares) + halfInSquares;
            var y = flooredY * sizeInSquares;
            var z = (flooredZ * sizeInSquares) + halfInSquares;

            var snapPosition = new Vector3(x, y, z);
            return snapPosition;
        }

        // Texture scale and offset that lay a map of mapSize squares, centred at mapOffset, over the ground's x and z.
        public static void SetUpGrid(Vector2 mapOffset, float mapSize, out Vector2 offset, out Vector2 scale)
        {
            // Example: a map of 20 squares centred at (5, 0) gives scale 0.05 and offset (0.25,
            // 0.5).
            scale = new Vector2(1f / mapSize, 1f / mapSize);
            offset = new Vector2(0.5f - mapOffset.x / mapSize, 0.5f - mapOffset.y / mapSize);
        }

        public static List<Vector3> SquaresCoveredByMiniature(IMiniatureInfo mini, float size)
        {
            var squaresCovered = new List<Vector3>();
            var miniPosition = mini.Position;
            float halfMiniSize = size * 0.5f;
            var halfWidthTimesHalfWidth = halfMiniSize * halfMiniSize;

            // Candidate squares run from the floor of centre minus radius to the floor of centre
            // plus radius on each axis; centre x 1.3 with size 2 tests x from 0 to 2.
            var xStart = Mathf.Floor(miniPosition.x - halfMiniSize);
            var xEnd = Mathf.Floor(miniPosition.x + halfMiniSize);
            var zStart = Mathf.Floor(miniPosition.z - halfMiniSize);
            var zEnd = Mathf.Floor(miniPosition.z + halfMiniSize);

            // One rect is reused for each candidate as the unit square with corner (x, z); that
            // corner, at height 0, is what gets listed.
            var rect = new Rect(0,0,1,1);
            var miniCentre = new Vector2(miniPosition.x, miniPosition.z);

            for (float x = xStart; x <= xEnd; x++)
            {
                for (float z = zStart; z <= zEnd; z++)
                {
                    rect.x = x;
                    rect.y = z;
                    if (Geometry.CircleOverlapsSquare(miniCentre, halfMiniSize, rect))
                    {
                        squaresCovered.Add(new Vector3(x, 0, z));
                    }
                }
            }
            return squaresCovered;
        }
    }
}
