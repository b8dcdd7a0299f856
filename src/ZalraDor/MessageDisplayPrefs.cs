using System;
using System.Collections.Generic;

namespace ZalraDor
{
    /// <summary>
    /// Remembers, in the player prefs, the messages that the user asked not to be shown again.
    /// </summary>
    public class MessageDisplayPrefs : IMessageDisplayPrefs
    {
        private const string KeyPrefix = "MessageDisplayPrefs.DontShow.";
        private const string KeysListKey = "MessageDisplayPrefs.Keys";
        private const char KeysSeparator = '\n';

        private IPlayerPrefsWrapper playerPrefs;
        private ITimeWrapper time;

        public MessageDisplayPrefs(IPlayerPrefsWrapper playerPrefs, ITimeWrapper time)
        {
            this.playerPrefs = playerPrefs;
            this.time = time;
        }

        public bool CanShow(string message)
        {
            return !playerPrefs.HasKey(KeyOf(message));
        }

        /// <summary>
        /// Lets every message be shown again.
        /// </summary>
        public void Clear()
        {
            foreach (string key in StoredKeys())
            {
                playerPrefs.DeleteKey(key);
            }
            playerPrefs.DeleteKey(KeysListKey);
            playerPrefs.Save();
        }

        /// <summary>
        /// Stops the message from being shown again, recording when the user asked for that.
        /// </summary>
        public void DontShow(string message)
        {
            string key = KeyOf(message);
            List<string> keys = StoredKeys();
            if (!keys.Contains(key))
            {
                keys.Add(key);
                playerPrefs.SetString(KeysListKey, string.Join(KeysSeparator.ToString(), keys.ToArray()));
            }
            playerPrefs.SetDate(key, time.UTCNow());
            playerPrefs.Save();
        }

        private static string KeyOf(string message)
        {
            // The separator of the keys list must not appear inside a key.
            return KeyPrefix + Uri.EscapeDataString(message);
        }

        private List<string> StoredKeys()
        {
            string joined = playerPrefs.GetString(KeysListKey, string.Empty);
            List<string> keys = new List<string>();
            foreach (string key in joined.Split(KeysSeparator))
            {
                if (key.Length > 0)
                {
                    keys.Add(key);
                }
            }
            return keys;
        }
    }
}
