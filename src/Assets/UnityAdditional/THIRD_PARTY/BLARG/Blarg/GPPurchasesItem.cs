/*
 * Reads the store's purchase data with JSONHelper into four string properties. The package name
 * and product ID are required; the developer payload and order ID are read only when their keys
 * are present. Init must be called first, because Deserialize logs through the logger it sets.
 */
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// A Google Play purchase as the store reports it (its INAPP_PURCHASE_DATA JSON object).
    /// </summary>
    public class GPPurchasesItem
    {
        /// <summary>
        /// Passed to JSONHelper with each key to name the object being read.
        /// </summary>
        private const string ObjectName = "Google Play purchase";
        /// <summary>
        /// These are the JSON keys of the purchase data.
        /// </summary>
        private const string ColumnNameDeveloperPayload = "developerPayload";
        private const string ColumnNameOrderID = "orderId";
        private const string ColumnNamePackageName = "packageName";
        private const string ColumnNameProductID = "productId";

        private ILogger logger;

        public GPPurchasesItem()
        {
            // Empty defaults, so an absent optional field reads as an empty string rather than
            // null.
            this.DeveloperPayload = string.Empty;
            this.OrderID = string.Empty;
            this.PackageName = string.Empty;
            this.ProductID = string.Empty;
        }

        public string DeveloperPayload { get; private set; }
        public string OrderID { get; private set; }
        public string PackageName { get; private set; }
        public string ProductID { get; private set; }

        public void Init(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Reads the purchase data. False when it is not a JSON object with the package name and product ID.
        /// The developer payload and order ID may be absent (empty).
        /// </summary>
        public bool Deserialize(string json)
        {
            JSONHelper jsonh = new JSONHelper(this.logger);
            object parsed;
            // Fails unless the text parses and the result is a JSON object, that is, a
            // string-keyed dictionary.
            if (!jsonh.Deserialize(json, out parsed) || !(parsed is Dictionary<string, object>))
            {
                this.logger.LogError("Purchase data is not a JSON object.");
                return false;
            }

            var jsonDict = (Dictionary<string, object>)parsed;
            string value;

            // Reading stops at the first field that fails; any fields read before it stay set.
            if (!jsonh.DeserializeString(jsonDict, ObjectName, ColumnNamePackageName, out value))
            {
                return false;
            }
            this.PackageName = value;

            if (!jsonh.DeserializeString(jsonDict, ObjectName, ColumnNameProductID, out value))
            {
                return false;
            }
            this.ProductID = value;

            // An absent key is allowed. A key that is present but fails to read still fails the
            // whole purchase, and a null value becomes empty.
            if (jsonDict.ContainsKey(ColumnNameDeveloperPayload))
            {
                if (!jsonh.DeserializeString(jsonDict, ObjectName, ColumnNameDeveloperPayload, out value))
                {
                    return false;
                }
                this.DeveloperPayload = value ?? string.Empty;
            }

            if (jsonDict.ContainsKey(ColumnNameOrderID))
            {
                if (!jsonh.DeserializeString(jsonDict, ObjectName, ColumnNameOrderID, out value))
                {
                    return false;
                }
                this.OrderID = value ?? string.Empty;
            }

            return true;
        }
    }
}
