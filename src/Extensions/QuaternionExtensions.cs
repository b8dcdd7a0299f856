/*
 * Formats a quaternion as "(x, y, z, w)" with a chosen fixed count of decimal places.
 */
using System.Text; // string builder
using UnityEngine;

namespace ZalraDor
{
    public static class QuaternionExtensions
    {
        public static string ToString( this Quaternion q, int decimalPlaces )
		{
			StringBuilder zeros = new StringBuilder( decimalPlaces );
			for( int dec = 0; dec < decimalPlaces; ++dec )
			{
				zeros.Append( "0" );
			}
			// With 2 places the pattern is "0.00", so 0.5 prints as 0.50; the current culture
			// picks the decimal separator.
			string numberFormatTypeCode = "0." + zeros;
			string outputStringFormat = "({0:" + numberFormatTypeCode + "}, {1:" + numberFormatTypeCode + "}, {2:" + numberFormatTypeCode + "}, {3:" + numberFormatTypeCode + "})";
			
			return string.Format( outputStringFormat, q.x, q.y, q.z, q.w );
        }
    }
}
