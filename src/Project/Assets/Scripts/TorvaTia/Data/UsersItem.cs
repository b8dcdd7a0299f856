/*
 * One row of a users table that links a user id to an app user id, on top of the string id from
 * the base class. Both id columns are required when parsing. Serialize writes the base id only
 * when one is set, followed by the two columns.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public class UsersItem : MobileServiceStringIDTableItem
    {
        public const string ColumnNameAzureUserID = "userid";
        public const string ColumnNameAppUserID = "appuserid";

        public UsersItem() : base()
        {}

        public UsersItem(string userID, string appUserId) : base()
        {
            this.AzureUserID = userID;
            this.AppUserID = appUserId;
        }

        public override string TableName
        {
            get { return "users"; }
        }

        public string AzureUserID { get; private set; }
        public string AppUserID { get; private set; }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            if (!base.Deserialize(jsonDict))
            {
                return false;
            }

            // A missing userid is a failure with no log message, while a missing appuserid below
            // is logged. A JSON null in either column is accepted and stored as null.
            if (jsonDict.ContainsKey(ColumnNameAzureUserID))
            {
                try
                {
                    this.AzureUserID = (string)jsonDict[ColumnNameAzureUserID];
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Casting userid to string when deserializing failed.");
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Here the missing key is detected by catching KeyNotFoundException from the indexer
            // rather than by ContainsKey.
            try
            {
                this.AppUserID = (string)jsonDict[ColumnNameAppUserID];
            }
            catch (InvalidCastException)
            {
                ZalraDor.SafeDebug.LogError("Casting appuserid to string when deserializing UsersItem failed.");
                return false;
            }
            catch (KeyNotFoundException)
            {
                ZalraDor.SafeDebug.LogError("appuserid not found when deserializing UsersItem.");
                return false;
            }

            return true;
        }

        public override string Serialize()
        {
            var dict = new Dictionary<string, object>();

            // AddID leaves the id out when it is null, as it is for an item made with the
            // two-argument constructor.
            this.AddID(ref dict);
            dict.Add(ColumnNameAzureUserID, this.AzureUserID);
            dict.Add(ColumnNameAppUserID, this.AppUserID);

            string jsonString = Json.Serialize(dict);
            return jsonString;
        }
    }
}
