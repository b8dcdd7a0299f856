/*
 * Adds a Vector3 built from doubles; each is cast to float, losing precision and turning
 * out-of-range values into infinity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraleVik.ExtensionMethods
{
    public static class ListVector3Extensions
    {
        public static void AddVector3(this List<Vector3> list, double x, double y, double z)
        {
            list.Add(new Vector3((float)x, (float)y, (float)z));
        }
    }
}
