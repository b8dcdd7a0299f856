// Stand-in for PUN's PhotonHandler (the component on the hidden "PhotonMono" GameObject): each frame on the main
// thread it dispatches what the relay sent and runs OnPhotonSerializeView of the observed views at sendRateOnSerialize;
// quitting disconnects.
using UnityEngine;

internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
    internal bool destroyed;

    void Update()
    {
        PhotonNetwork.DispatchIncoming();
        PhotonNetwork.RunViewUpdate();
    }

    // As PUN: quitting the application disconnects.
    void OnApplicationQuit()
    {
        PhotonNetwork.Disconnect();
    }

    void OnDestroy()
    {
        destroyed = true;
        PhotonNetwork.HandlerDestroyed(this);
    }
}
