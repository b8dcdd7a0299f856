using System;
using System.Collections.Generic;
using System.Linq;
using ZalraDor;
using UnityEngine;

namespace ZalraDor
{
	/// <summary>
	/// Provides a generic implementation of <see cref="IJSONable"/> for a <see cref="Dictionary{String, T}"/> 
	/// where <typeparamref name="T"/> is an <see cref="IJSONable"/>.
	/// </summary>
	public class JSONableDictionary<T> : IJSONable where T : class, IJSONable, new()
	{
		#region Private fields and Properties

		/// <summary>
		/// One instance for the object's lifetime. Clear and TryDeserialize act on it rather than
		/// replacing it.
		/// </summary>
		private Dictionary<string, T> dict = new Dictionary<string, T>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ZalraDor.JSONableDictionary{T}"/> class.
		/// </summary>
		public JSONableDictionary()
		{
			//No explixic initialization to do beyond what has already been done.
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets or sets the <typeparamref name="T"/> at the specified key.
		/// </summary>
		public T this[string key]
		{
			get
			{
				return this.dict[key];
			}
			set
			{
				// The setter overwrites an existing key, whereas Add throws on a duplicate.
				this.dict[key] = value;
			}
		}

		/// <summary>
		/// Add the specified key and value.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void Add(string key, T value)
		{
			this.dict.Add(key, value);
		}

		/// <summary>
		/// Removes all key/value pairs from the <see cref="JSONableDictionary{T}"/>.
		/// </summary>
		public void Clear()
		{
			this.dict.Clear();
		}

		#region IJSONable implementation

		/// <summary>
		/// Converts the <code>this Dictionary<string, T></code> into a <b>JSONable</b> object.
		/// </summary>
		/// <param name="jsonHelper">Json helper.</param>
		public object JSONable(IJSONHelper jsonHelper)
		{
			// Output keys are the stored keys. Every stored value must be non-null, because its
			// own JSONable is called directly.
			Dictionary<string, object> jsonableDict = new Dictionary<string, object>(this.dict.Count);
			foreach (string key in this.dict.Keys)
			{
				jsonableDict.Add(key, this.dict[key].JSONable(jsonHelper));
			}

			return jsonableDict;
		}

		/// <summary>
		/// Populates the current <code>JSONableDictionary<T></code> using the provided <paramref name="jsonObject"/>.
		/// Elements that fail to deserialize are not added to the dictionary, and cause <c>false</c> to be returned.
		/// </summary>
		/// <param name="jsonObject">JSON compatible object.</param>
		/// <param name="jsonHelper">Helper class providing methods to simplify the task of generating the object.</param>
		public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
		{
			bool wasSuccessful = false;

			Dictionary<string, object> jsonDictionary = jsonObject as Dictionary<string, object>;
			if (jsonDictionary != null)
			{
				bool errorOccurred = false;
				// Existing entries are kept. An incoming key already present makes Add throw
				// ArgumentException instead of returning false.
				foreach (string key in jsonDictionary.Keys)
				{
					object jsonableT = jsonDictionary[key];
					// A fresh T per entry, so a failed element never leaves half-filled state in
					// the dictionary.
					T t = new T();
					if (t.TryDeserialize(jsonableT, jsonHelper))
					{
						this.dict.Add(key, t);
					}
					else
					{
						// The loop carries on after a failure, so every element that does
						// deserialize is still added.
						errorOccurred = true;
					}
				}
				// An empty input dictionary yields true with nothing added.
				wasSuccessful = !errorOccurred;
			}

			return wasSuccessful;
		}

		#endregion

		/// <summary>
		/// Returns the <typeparamref name="T"/> at <paramref name="key"/>, or returns false.
		/// </summary>
		public bool TryGetValue(string key, out T retrieved)
		{
			bool success;
			success = this.dict.TryGetValue(key, out retrieved);
			return success;
		}

		#endregion
	}
}
