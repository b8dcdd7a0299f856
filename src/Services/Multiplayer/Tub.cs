using System.Collections.Generic;
using MiniJSON;

namespace TorvaTia
{
    /// <summary>
    /// One of the user's subscriptions: a row of the service's usersubscriptions table (UserSubscriptionsItem),
    /// which can also be written to the table when a purchase is recorded.
    /// </summary>
    public class Tub : UserSubscriptionsItem
    {
        public Tub() : base()
        {
        }

        public Tub(string appUserID, string subscriptionID, bool isContinuous, bool shouldAutoRenew, string source) : base()
        {
            this.AppUserID = appUserID;
            this.SubscriptionID = subscriptionID;
            this.IsGuest = false;
            this.IsContinuous = isContinuous;
            this.ShouldAutoRenew = shouldAutoRenew;
            this.Source = source;
        }

        public override string Serialize()
        {
            var dict = new Dictionary<string, object>();

            this.AddID(ref dict);
            dict.Add(UserSubscriptionsItem.ColumnNameAppUserID, this.AppUserID);
            dict.Add("subscriptionid", this.SubscriptionID);
            dict.Add("isguest", this.IsGuest);
            dict.Add("iscontinuous", this.IsContinuous);
            dict.Add("shouldautorenew", this.ShouldAutoRenew);
            dict.Add("source", this.Source);

            string jsonString = Json.Serialize(dict);
            return jsonString;
        }
    }
}
