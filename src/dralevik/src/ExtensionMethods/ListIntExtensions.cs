/*
 * Appends three mesh indices in the given order, which keeps the triangle's winding.
 */
using System;
using System.Collections.Generic;

namespace DraleVik.ExtensionMethods
{
    public static class ListIntExtensions
    {
        public static void AddTriangle(this List<Int32> list, Int32 i0, Int32 i1, Int32 i2)
        {
            list.Add(i0);
            list.Add(i1);
            list.Add(i2);
        }
    }
}
