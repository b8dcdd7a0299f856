using UnityEngine;

/// <summary>
/// Shares the GM's table settings with the players of a multiplayer game. Whether miniatures face the camera must be
/// the same for everyone: a miniature's observed view sends its rotation only when miniatures do not face the camera
/// (BoardPieceBehaviour.OnPhotonSerializeView), so the GM sends it to each player who joins and to all players when
/// it changes. A player takes it for the game without saving it.
/// </summary>
public class SettingsBehaviour : MyQueuedRPCsPhotonView, ISettingsMultiplayer
{
    private const string RPCNameMinisFaceCameraOnNetwork = "MinisFaceCameraOnNetwork";

    private IMultiplayerManager multiplayer;
    private ISettings settings;

    // Called by MonoBehaviour.
    void Start()
    {
        base.Start();
    }

    // Called by Unity.
    void Update()
    {
        base.Update();
    }

    public void Init(ISettings settings, IMultiplayerManager multiplayer)
    {
        this.settings = settings;
        this.multiplayer = multiplayer;

        this.multiplayer.PlayerConnected += this.OnPlayerConnected;
        this.settings.MinisFaceCameraChanged += this.OnMinisFaceCameraChanged;
    }

    private void OnMinisFaceCameraChanged(bool minisFaceCamera)
    {
        if (this.multiplayer.IsInGame && this.multiplayer.AmGM)
        {
            this.EnqueueRPC(RPCNameMinisFaceCameraOnNetwork, PhotonTargets.Others, new object[] { minisFaceCamera });
        }
    }

    private void OnPlayerConnected(PhotonPlayer player)
    {
        if (this.multiplayer.AmGM)
        {
            this.EnqueueRPC(RPCNameMinisFaceCameraOnNetwork, player, new object[] { this.settings.MinisFaceCamera });
        }
    }

    [RPC]
    private void MinisFaceCameraOnNetwork(bool minisFaceCamera)
    {
        ZalraDor.SafeDebug.Log("SettingsBehaviour.MinisFaceCameraOnNetwork(" + minisFaceCamera + ")");
        this.settings.MinisFaceCamera = minisFaceCamera;
    }
}
