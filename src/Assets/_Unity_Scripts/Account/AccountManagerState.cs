/*
 * Holds the services and progress flags shared by the account log-in code, which reads and writes
 * them directly; AccountManager, Azure and Http are fixed at construction, while the other
 * properties can be set publicly.
 */
using TorvaTia;
using ZalraDor;

public class AccountManagerState
{
    public AccountManagerState(IAccountManager am, IAppUserManager appUserManager, IAzureMobileServices azure, IGoogleAccountManager google, IHttp http)
    {
        AccountManager = am;
        AppUserManager = appUserManager;
        Azure = azure;
        Google = google;
        Http = http;

        // Only these two are set explicitly; the other flags start false and ErrorDescription
        // starts null.
        LastTubRefreshSucceeded = false;
        LoggingInAutomatically = false;
    }

    public IAccountManager AccountManager { get; private set; }
    public IAppUserManager AppUserManager { get; set; }
    public IAzureMobileServices Azure { get; private set; }
    public string ErrorDescription { get; set; }
    public IGoogleAccountManager Google { get; set; }
    public IHttp Http { get; private set; }
    public bool IsComplete { get; set; }
    public bool IsLoggedIn { get; set; }
    public bool IsLoggedInToAzure { get; set; }
    public bool IsCancelled { get; set; }
    public bool LastTubRefreshSucceeded { get; set; }
    public bool LoggingInAutomatically { get; set; }
}
