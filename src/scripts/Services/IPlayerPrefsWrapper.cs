/*
 * Typed key-value preference store in which each getter takes a fallback value, setters write by
 * key, and Save persists. Besides ints and strings it handles bools, dates and Vector3 values.
 */
using System;

namespace ZalraDor
{
    public interface IPlayerPrefsWrapper
    {
        void DeleteKey(string key);
        bool GetBool(string key, bool defaultValue);
        DateTime GetDate(string key, DateTime defaultValue);
        int GetInt(string key, int defaultValue);
        string GetString(string key, string defaultValue);
        UnityEngine.Vector3 GetVector3(string key, UnityEngine.Vector3 defaultValue);
        /// <summary>
        /// HasKey tells a stored value that equals the fallback apart from a key that is absent.
        /// </summary>
        bool HasKey(string key);
        void Save();
        void SetBool(string key, bool value);
        void SetDate(string key, DateTime value);
        void SetInt(string key, int value);
        void SetString(string key, string theValue);
        void SetVector3(string key, UnityEngine.Vector3 value);
    }
}
