using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
	/// <summary>
	/// JSONable form of the <see cref="UnityEngine.Color32"/> data structure.
	/// </summary>
	public class JSONableColor32 : IJSONable
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="ZalraDor.JSONableColor32"/> class.
		/// Initialises the <see cref="Color32"/> property to <see cref="UnityEngine.Color.white"/>.
		/// </summary>
		public JSONableColor32()
		{
			// Color converts implicitly to Color32, so the default is opaque white with every
			// channel at 255.
			this.Color32 = UnityEngine.Color.white;
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="ZalraDor.JSONableColor32"/> class.
		/// Initialises the <see cref="Color32"/> property to the specified <see cref="UnityEngine.Color32"/>.
		/// </summary>
		public JSONableColor32(UnityEngine.Color32 colour)
		{
			this.Color32 = colour;
		}

		/// <summary>
		/// Gets or sets the colour.
		/// </summary>
		/// <value>The colour.</value>
		public UnityEngine.Color32 Color32
		{
			get;
			set;
		}

		/// <summary>
		/// Provides a JSON compatible object representation of this instance.
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="jsonHelper">Helper class providing methods to simplify the task of generating the object.</param>
		public object JSONable(IJSONHelper jsonHelper)
		{
			return jsonHelper.JSONable(this.Color32);
		}

		/// <summary>
		/// Attempts to deserialize the specified JSON compatible object.
		/// On failure, this instance will be left in an unspecified state.
		/// On success, this instance will be in the same state as if it had provided the specified JSON compatible object.
		/// </summary>
		/// <returns><c>true</c>, if deserialization succeeded, <c>false</c> otherwise.</returns>
		/// <param name="jsonObject">JSON compatible object.</param>
		/// <param name="jsonHelper">Helper class providing methods to simplify the task of generating the object.</param>
		public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
		{
			bool wasSuccessful = false;

			// Null or any value that is not a string-keyed dictionary returns false and leaves
			// Color32 untouched.
			Dictionary<string, object> properties = jsonObject as Dictionary<string, object>;
			if (properties != null)
			{
				int r = 0;
				int g = 0;
				int b = 0;
				int a = 0;
				// Each channel is read only if the previous one succeeded, so the first missing or
				// non-integer channel ends the chain.
				wasSuccessful = jsonHelper.DeserializeInt(properties, "Color32", "r", out r);
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeInt(properties, "Color32", "g", out g);
				}
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeInt(properties, "Color32", "b", out b);
				}
				if (wasSuccessful)
				{
					wasSuccessful = jsonHelper.DeserializeInt(properties, "Color32", "a", out a);
				}
				if (wasSuccessful)
				{
					try
					{
						// Convert.ToByte throws OverflowException outside 0–255 (for example r =
						// 256 or a = -1). That is reported as false rather than clamped, and
						// Color32 keeps its previous value.
						this.Color32 = new UnityEngine.Color32(Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b), Convert.ToByte(a));
					}
					catch (System.OverflowException overflow)
					{
						wasSuccessful = false;
					}
				}
			}

			return wasSuccessful;
		}
	}
}
