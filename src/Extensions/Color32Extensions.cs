/*
 * Formats a Color32 as eight uppercase hex digits, ordered red, green, blue, alpha.
 */
using UnityEngine;

namespace ZalraDor
{
    public static class Color32Extensions
    {
		public static object ToHexString( this Color32 c )
		{
			return string.Format( "{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a );
		}
    }
}
