/*
 * Holds the five services that MiniatureManagerInternal works through: the multiplayer and local
 * miniature handlers, multiplayer status, Photon view ID allocation and the tabletop controller
 * queue. The constructor sets all five once, and the private setters stop them being replaced
 * afterwards.
 */
using ZalraDor;

/// <summary>
/// Internal state of MiniatureManager service
/// </summary>
public class MiniatureManagerState
{
    #region Properties

    public IMiniatureMultiplayer MiniatureMultiplayer { get; private set; }
    public IMiniatureReactor MiniatureReactor { get; private set; }
    public IMultiplayerInfo MultiplayerInfo { get; private set; }
    public IPhotonNetworkWrapper PhotonNetwork { get; private set; }
    public IAsyncQueue<ITabletopController> TabletopControllerQueue { get; private set; }

    #endregion

    #region Constructors

    public MiniatureManagerState(IMiniatureMultiplayer miniatureMultiplayer, IMiniatureReactor miniatureReactor, IMultiplayerInfo multiplayerInfo, IPhotonNetworkWrapper photonNetwork, IAsyncQueue<ITabletopController> tabletopControllerQueue)
    {
        MiniatureMultiplayer = miniatureMultiplayer;
        MiniatureReactor = miniatureReactor;
        MultiplayerInfo = multiplayerInfo;
        PhotonNetwork = photonNetwork;
        TabletopControllerQueue = tabletopControllerQueue;
    }

    #endregion
}
