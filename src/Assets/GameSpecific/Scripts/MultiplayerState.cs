/// <summary>
/// Bundles the services and mutable values shared by the multiplayer code; MultiplayerManager
/// builds one and passes it to MultiplayerInternal on every call. Service properties are set once
/// here and have private setters. GameProperties, ErrorDescription and LastRecordedDurationMinutes
/// stay publicly writable and start as null, unset and 0. Several constants repeat literals in
/// MultiplayerManager ("Subscriptions", "GuestSpotsAvailable", "createdat", "gameid",
/// "gameelapsed"), so each pair must change together. ReconnectionMaximumElapsedMinutes is 240,
/// which is four hours.
/// </summary>
public class MultiplayerState
{
    public const string AzureGameDurationBodyKeyGameID = "gameid";
    public const string AzureGameDurationBodyKeyMinutes = "minutes";
    public const string PlayerCustomPropertyKeySubscriptions = "Subscriptions";
    public const string PrefsKeyLastGameName = "LastGameName";
    public const string PrefsKeyLastGameTime = "LastGameTime";
    public const double ReconnectionMaximumElapsedMinutes = 240;
    public const string RoomCustomPropertyKeyCreatedAt = "createdat";
    public const string RoomCustomPropertyKeyGameID = "gameid";
    public const string RoomCustomPropertyKeyGameMasters = "gms";
    public const string RoomCustomPropertyKeyGuestSpotsAvailable = "GuestSpotsAvailable";
    public const string TimerNameGameElapsed = "gameelapsed";

    public MultiplayerState(IAccountInfo accountInfo,
        IApplicationHelper ah,
        TorvaTia.IAzureMobileServices ams,
        ZalraDor.ILogger logger,
        TorvaTia.IMultiplayerBehaviour multiplayerB,
        ZalraDor.IPlayerPrefsWrapper prefs,
        ISystemInfo systemInfo,
        DraleVik.IMobileServiceTableManager tm,
        ZalraDor.ITimeWrapper timeWrapper)
    {
        Account = accountInfo;
        AppHelper = ah;
        AutoReconnect = new MultiplayerAutomaticReconnectState();
        Azure = ams;
        GameProperties = null;
        GamePropertiesTable = new TorvaTia.MobileServiceStringIDTable<DraleVik.GamePropertiesItem>(logger);
        LastRecordedDurationMinutes = 0;
        Logger = logger;
        MultiplayerBehaviour = multiplayerB;
        Prefs = prefs;
        SystemInfo = systemInfo;
        TableManager = tm;
        TimeWrapper = timeWrapper;
    }

    public IAccountInfo Account { get; private set; }

    public IApplicationHelper AppHelper { get; private set; }

    public MultiplayerAutomaticReconnectState AutoReconnect { get; private set; }

    public TorvaTia.IAzureMobileServices Azure { get; private set; }

    public DraleVik.GamePropertiesItem GameProperties { get; set; }

    public TorvaTia.MobileServiceStringIDTable<DraleVik.GamePropertiesItem> GamePropertiesTable { get; private set; }

    public string ErrorDescription { get; set; }

    public int LastRecordedDurationMinutes { get; set; }

    public ZalraDor.ILogger Logger { get; private set; }

    public TorvaTia.IMultiplayerBehaviour MultiplayerBehaviour { get; private set; }

    public ZalraDor.IPlayerPrefsWrapper Prefs { get; private set; }

    public ISystemInfo SystemInfo { get; private set; }

    public DraleVik.IMobileServiceTableManager TableManager { get; private set; }

    public ZalraDor.ITimeWrapper TimeWrapper { get; private set; }
}
