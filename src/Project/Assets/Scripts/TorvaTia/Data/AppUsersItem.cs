namespace TorvaTia
{
    /// <summary>
    /// A row of the app users table: one per user account of the app. Its id is the app user ID that the
    /// users table maps each signed-in user to, and that the user's assets and subscriptions name.
    /// </summary>
    public class AppUsersItem : MobileServiceStringIDTableItem
    {
        public AppUsersItem() : base()
        {}

        public override string TableName
        {
            get { return "appUsers"; }
        }
    }
}
