/*
 * Service user whose user ID and authentication token are both settable.
 */
namespace TorvaTia
{
    public interface IMobileServiceUser
    {
        string UserId { get; set; }
        string MobileServiceAuthenticationToken { get; set; }
    }
}
