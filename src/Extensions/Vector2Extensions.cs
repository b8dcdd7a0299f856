/*
 * Converts a Vector2 to and from a two-element JSON list of floats through MiniJSON, and formats
 * it with a chosen count of decimal places.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Text; // string builder
using UnityEngine;

namespace ZalraDor
{
    public static class Vector2Extensions
    {
        public static object JSONableObject(this Vector2 v)
        {
            List<object> listOf2 = new List<object>();
            listOf2.Add(v.x);
            listOf2.Add(v.y);

            return listOf2;
        }


		public static string ToString( this Vector2 v, int decimalPlaces )
		{
			StringBuilder zeros = new StringBuilder( decimalPlaces );
			for( int dec = 0; dec < decimalPlaces; ++dec )
			{
				zeros.Append( "0" );
			}
			// With 3 places the pattern is "0.000", so (1, 2.5) prints as (1.000, 2.500).
			string numberFormatTypeCode = "0." + zeros;
			string outputStringFormat = "({0:" + numberFormatTypeCode + "}, {1:" + numberFormatTypeCode + "})";
			
			return string.Format( outputStringFormat, v.x, v.y );
        }

        public static Vector2 TryDeserialize(this Vector2 v, string json, out bool succeeded)
        {
            succeeded = false;
            // Only a JSON array of exactly two numeric entries succeeds, e.g. "[1.5, 2]" gives
            // (1.5, 2); anything else leaves succeeded false.
            var obj = Json.Deserialize(json) as List<object>;
            if(obj != null && obj.Count == 2)
            {                
                try {
                    v.x = Convert.ToSingle(obj[0]);
                    v.y = Convert.ToSingle(obj[1]);

                    succeeded = true;
                }
                catch (FormatException e)
                {
                }
                catch (InvalidCastException e)
                {
                }
                catch (OverflowException e)
                {
                }                
            }
            // v is a by-value copy, so the caller's vector changes only if they assign this
            // result.
            return v;
        }
    }
}
