using UnityEngine;

namespace DraleVik
{
    /// <summary>
    /// Static class for getting and setting additional player-specific preferences
    /// </summary>
    public static class PlayerPrefsEx
    {
        #region public methods

        /// <summary>
        /// Gets the Vector3 associated with the given key.  Returns defaultValue if no Vector3 found for key
        /// </summary>
        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            // A Vector3 is stored as three floats under key plus "X", "Y" and "Z"; the key "Cam"
            // uses "CamX", "CamY" and "CamZ". Each missing component falls back to its own
            // default.
            Vector3 result;
            {
                result.x = PlayerPrefs.GetFloat(key + "X", defaultValue.x);
                result.y = PlayerPrefs.GetFloat(key + "Y", defaultValue.y);
                result.z = PlayerPrefs.GetFloat(key + "Z", defaultValue.z);
            }
            return result;
        }
        #endregion    //  public methods
        #region save player preference methods

        /// <summary>
        /// Sets the value associated with the given key
        /// </summary>
        public static void SetVector3(string key, Vector3 value)
        {
            // PlayerPrefsException is swallowed. A failure part way through leaves the components
            // before it written.
            try
            {
                PlayerPrefs.SetFloat(key + "X", value.x);
                PlayerPrefs.SetFloat(key + "Y", value.y);
                PlayerPrefs.SetFloat(key + "Z", value.z);
            }
            catch (PlayerPrefsException)
            {
            }
        }

        #endregion   // save player prefs methods
    }
}
