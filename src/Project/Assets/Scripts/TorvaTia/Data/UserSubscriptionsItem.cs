/*
 * One row of a subscriptions table keyed by a string id. After the base id, Deserialize reads six
 * required columns in a fixed chain. Each step runs only while every earlier one succeeded, so the
 * first missing or mistyped column stops the rest.
 */
using System.Collections.Generic;

namespace TorvaTia
{
    public class UserSubscriptionsItem : MobileServiceStringIDTableItem
    {
        /// <summary>
        /// An item that is created but never parsed keeps these defaults: empty strings and false
        /// flags.
        /// </summary>
        public UserSubscriptionsItem() : base()
        {
            this.AppUserID = string.Empty;
            this.SubscriptionID = string.Empty;
            this.IsGuest = false;
            this.IsContinuous = false;
            this.ShouldAutoRenew = false;
            this.Source = string.Empty;
        }

        /// <summary>
        /// Only the app-user column name is public, so other code can refer to it; the other column
        /// names are used only here.
        /// </summary>
        public const string ColumnNameAppUserID = "appuserid";
        private const string ColumnNameSubscriptionID = "subscriptionid";
        private const string ColumnNameIsGuest = "isguest";
        private const string ColumnNameIsContinuous = "iscontinuous";
        private const string ColumnNameShouldAutoRenew = "shouldautorenew";
        private const string ColumnNameSource = "source";

        public string AppUserID { get; set; }
        public string SubscriptionID { get; set; }
        public bool IsGuest { get; set; }
        public bool IsContinuous { get; set; }
        public bool ShouldAutoRenew { get; set; }
        public string Source { get; set; }

        public override string TableName
        {
            get { return "usersubscriptions"; }
        }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            // The base step requires a string id, and without it nothing else is read.
            bool wasSuccessful = base.Deserialize(jsonDict);

            if (wasSuccessful)
            {
                string appUserIDString;
                wasSuccessful = this.DeserializeString(jsonDict, UserSubscriptionsItem.ColumnNameAppUserID, out appUserIDString);
                // The property is assigned even when the helper fails, in which case it receives
                // the helper's fallback of an empty string.
                this.AppUserID = appUserIDString;
            }
            if (wasSuccessful)
            {
                string subscriptionIDString;
                wasSuccessful = this.DeserializeString(jsonDict, UserSubscriptionsItem.ColumnNameSubscriptionID, out subscriptionIDString);
                this.SubscriptionID = subscriptionIDString;
            }
            if (wasSuccessful)
            {
                bool isGuestBool;
                // DeserializeBool accepts only a real JSON boolean. A string such as "true" counts
                // as a failure and leaves IsGuest false.
                wasSuccessful = this.DeserializeBool(jsonDict, UserSubscriptionsItem.ColumnNameIsGuest, out isGuestBool);
                this.IsGuest = isGuestBool;
            }
            if (wasSuccessful)
            {
                bool isContinuousBool;
                wasSuccessful = this.DeserializeBool(jsonDict, UserSubscriptionsItem.ColumnNameIsContinuous, out isContinuousBool);
                this.IsContinuous = isContinuousBool;
            }
            if (wasSuccessful)
            {
                bool shouldAutoRenewBool;
                wasSuccessful = this.DeserializeBool(jsonDict, UserSubscriptionsItem.ColumnNameShouldAutoRenew, out shouldAutoRenewBool);
                this.ShouldAutoRenew = shouldAutoRenewBool;
            }
            if (wasSuccessful)
            {
                string sourceString;
                wasSuccessful = this.DeserializeString(jsonDict, UserSubscriptionsItem.ColumnNameSource, out sourceString);
                this.Source = sourceString;
            }

            // Properties after the first failing column keep their constructor defaults.
            return wasSuccessful;
        }        
    }
}
