/*
 * Converts a Vector3 to and from a three-element JSON list of floats through MiniJSON, formats it
 * with a chosen count of decimal places, and flattens it onto the horizontal plane.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Text; // string builder
using UnityEngine;

namespace ZalraDor
{
    public static class Vector3Extensions
    {
        public static object JSONableObject(this Vector3 v3)
        {
            List<object> listOf3 = new List<object>();
            listOf3.Add(v3.x);
            listOf3.Add(v3.y);
            listOf3.Add(v3.z);

            return listOf3;
        }


		public static string ToString( this Vector3 v3, int decimalPlaces )
		{
			StringBuilder zeros = new StringBuilder( decimalPlaces );
			for( int dec = 0; dec < decimalPlaces; ++dec )
			{
				zeros.Append( "0" );
			}
			// With 1 place the pattern is "0.0", so (1, 2, 3.2) prints as (1.0, 2.0, 3.2); the
			// separator follows the current culture.
			string numberFormatTypeCode = "0." + zeros;
			string outputStringFormat = "({0:" + numberFormatTypeCode + "}, {1:" + numberFormatTypeCode + "}, {2:" + numberFormatTypeCode + "})";
			
			return string.Format( outputStringFormat, v3.x, v3.y, v3.z );
        }

        public static Vector3 TryDeserialize(this Vector3 v3, string json, out bool succeeded)
        {
            succeeded = false;
            var obj = Json.Deserialize(json) as List<object>;
            // Succeeds only for a JSON array of exactly three entries that all convert to float,
            // e.g. "[0, 1.5, -2]"; otherwise succeeded stays false.
            if(obj != null && obj.Count == 3)
            {                
                try {
                    v3.x = Convert.ToSingle(obj[0]);
                    v3.y = Convert.ToSingle(obj[1]);
                    v3.z = Convert.ToSingle(obj[2]);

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
            // The returned vector is a copy; the caller's receiver is untouched.
            return v3;
        }


        /// <summary>
        /// Returns the vector with y set to 0.
        /// Use this in most cases where you are doing math on camera's position and z vector.
        /// </summary>
        public static Vector3 With0Y(this Vector3 v3)
        {
            // E.g. (3, 7, 4) becomes (3, 0, 4); the length shrinks whenever y was nonzero.
            return new Vector3(v3.x, 0f, v3.z);
        }
    }
}
