/*
 * Stores and reads settings through Unity's PlayerPrefs, mapping the types it lacks onto int and
 * string entries. Every getter falls back to the caller's default when the key is absent. GetDate
 * also falls back when the stored text does not parse. Changes made through the setters are
 * written to storage when Save runs.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reaches UnityEngine.PlayerPrefs through IPlayerPrefsWrapper.
    /// Bools are kept as ints (0 or 1), dates as round-trip ("o") strings, and Vector3s as DraleVik.PlayerPrefsEx keeps them.
    /// </summary>
    public class PlayerPrefsWrapper : IPlayerPrefsWrapper
    {
        public PlayerPrefsWrapper() { }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            // A missing key returns the default mapped to 1 or 0, and any nonzero stored int reads
            // as true.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public DateTime GetDate(string key, DateTime defaultValue)
        {
            string dateString = PlayerPrefs.GetString(key, string.Empty);
            DateTime date;
            // An empty or unparsable string gives the default. RoundtripKind restores the Kind
            // that SetDate's round-trip text records.
            if (!string.IsNullOrEmpty(dateString) &&
                DateTime.TryParse(dateString, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            return DraleVik.PlayerPrefsEx.GetVector3(key, defaultValue);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void Save()
        {
            // Flushes all pending changes to storage. MessageDisplayPrefs calls it after each
            // change it makes.
            PlayerPrefs.Save();
        }

        public void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public void SetDate(string key, DateTime value)
        {
            PlayerPrefs.SetString(key, value.ToString("o", DateTimeFormatInfo.InvariantInfo));
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public void SetString(string key, string theValue)
        {
            PlayerPrefs.SetString(key, theValue);
        }

        public void SetVector3(string key, Vector3 value)
        {
            DraleVik.PlayerPrefsEx.SetVector3(key, value);
        }
    }
}
