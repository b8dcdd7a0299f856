namespace TorvaTia
{
    /// <summary>
    /// The user signed in to the mobile service: the service's user ID and its authentication token.
    /// </summary>
    public class MobileServiceUser : IMobileServiceUser
    {
        public MobileServiceUser(string userID)
        {
            UserId = userID;
        }

        public string UserId { get; set; }
        public string MobileServiceAuthenticationToken { get; set; }
    }
}
