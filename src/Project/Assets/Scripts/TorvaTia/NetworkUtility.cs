/*
 * Reads numeric columns out of a parsed JSON row for item classes. It logs through the given
 * logger and reports success through an out flag instead of throwing. Callers pass the row id and
 * an item type description only to build the log text.
 */
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public class NetworkUtility
    {
        public NetworkUtility(ZalraDor.ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns 0 with wasSuccessful false when the key is missing or Convert.ToInt32 throws.
        /// Convert rounds fractional numbers to the nearest integer with ties to even, so 2.5 gives
        /// 2 and 3.5 gives 4. A JSON null stored under the key converts to 0 and counts as success,
        /// while a value above int.MaxValue or a non-numeric string fails.
        /// </summary>
        public int DeserializeInt(Dictionary<string, object> itemDict, string columnName, string id, string itemType, out bool wasSuccessful)
        {
            wasSuccessful = false;
            int value = 0;

            object obj = null;
            if (itemDict.TryGetValue(columnName, out obj))
            {
                try
                {
                    value = Convert.ToInt32(obj);
                    wasSuccessful = true;
                }
                catch (FormatException)
                {
                    logger.LogError("FormatException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
                catch (InvalidCastException)
                {
                    logger.LogError("InvalidCastException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
                catch (OverflowException)
                {
                    logger.LogError("OverflowException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
            }
            else
            {
                logger.LogError("Missing " + columnName + " when deserializing " + itemType + " item " + id + ".");
            }

            return value;
        }
        /// <summary>
        /// Same contract as DeserializeInt, but for float. It returns 0 with wasSuccessful false on
        /// a missing key or a conversion error, and a JSON null converts to 0 and counts as
        /// success.
        /// </summary>
        public float DeserializeSingle(Dictionary<string, object> itemDict, string columnName, string id, string itemType, out bool wasSuccessful)
        {
            wasSuccessful = false;
            float value = 0;

            object obj = null;
            if (itemDict.TryGetValue(columnName, out obj))
            {
                try
                {
                    value = Convert.ToSingle(obj);
                    wasSuccessful = true;
                }
                catch (FormatException)
                {
                    logger.LogError("FormatException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
                catch (InvalidCastException)
                {
                    logger.LogError("InvalidCastException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
                catch (OverflowException)
                {
                    logger.LogError("OverflowException when deserializing " + columnName + " of " + itemType + " item " + id + ".");
                }
            }
            else
            {
                logger.LogError("Missing " + columnName + " when deserializing " + itemType + " item " + id + ".");
            }

            return value;
        }

        private ZalraDor.ILogger logger;
    }
}
