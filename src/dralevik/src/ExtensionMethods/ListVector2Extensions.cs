/*
 * Adds a Vector2 built from doubles, narrowing each to float, so extra precision is lost.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraleVik.ExtensionMethods
{
    public static class ListVector2Extensions
    {
        public static void AddVector2(this List<Vector2> list, double x, double y)
        {
            list.Add(new Vector2((float)x, (float)y));
        }
    }
}
