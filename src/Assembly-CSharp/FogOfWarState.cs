/*
 * Holds state shared by FogOfWarManager and FogOfWarInternal. Its dependencies are fixed at
 * construction. Three values are settable and start as shown: IsMapOwner false,
 * MapWasChosenLocally false and Mode None. Because both classes hold this same object, a change
 * made by one is immediately visible to the other.
 */
using ZalraDor;

public class FogOfWarState
{
    public FogOfWarState(IFogOfWarReactor fogOfWarReactor, IMapSpawner mapSpawner, IMultiplayerInfo multiplayerInfo
        , INotifier notifier, IPlayerPrefsWrapper prefsPersistence, ISettings settings, IAsyncQueue<ITabletopControllerInfo> tabletopInfoQueue)
	{
        this.FogOfWarReactor = fogOfWarReactor;
        IsMapOwner = false;
        MapSpawner = mapSpawner;
        MapWasChosenLocally = false;
        Mode = FogOfWarManager.eMode.None;
        Multiplayer = multiplayerInfo;
        Notifier = notifier;
        PrefsPersistence = prefsPersistence;
        this.Settings = settings;
        TabletopInfoQueue = tabletopInfoQueue;
	}

	public IFogOfWarReactor FogOfWarReactor { get; private set; }

	public bool IsMapOwner { get; set; }

	public IMapSpawner MapSpawner { get; private set; }

	public bool MapWasChosenLocally { get; set; }

    /// <summary>
    /// Backing value for FogOfWarManager.Mode.
    /// </summary>
    public FogOfWarManager.eMode Mode { get; set; }

    public IMultiplayerInfo Multiplayer { get; private set; }

    public INotifier Notifier { get; private set; }

    public IPlayerPrefsWrapper PrefsPersistence { get; private set; }

    public ISettings Settings { get; private set; }

    public IAsyncQueue<ITabletopControllerInfo> TabletopInfoQueue { get; private set; }
}
