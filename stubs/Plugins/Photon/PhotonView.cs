// Stand-in for PUN's PhotonView (a networked object's identity: viewID, owner, RPCs, the observed component) and
// Photon.MonoBehaviour (a MonoBehaviour with a photonView). The owner's actor ID is viewID / 1000, as in PUN.
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    [SerializeField]
    private int viewIdField;

    // The component whose OnPhotonSerializeView runs at sendRateOnSerialize (null: nothing is serialized).
    public Component observed;

    public int viewID
    {
        get { return viewIdField; }
        set { viewIdField = value; }
    }

    internal int ownerId
    {
        get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; }
    }

    // The player that owns this view, or null when that player is not (or no longer) in the room.
    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    internal bool isSceneView
    {
        get { return ownerId == 0; }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (isSceneView && PhotonNetwork.isMasterClient); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
    }

    // The PhotonView of a component: on its GameObject, else on the nearest parent that has one.
    internal static PhotonView Get(Component component)
    {
        Transform t = component.transform;
        while (t != null)
        {
            PhotonView view = t.GetComponent<PhotonView>();
            if (view != null)
            {
                return view;
            }
            t = t.parent;
        }
        return null;
    }

    public override string ToString()
    {
        return string.Format("View ({0}) {1}", viewID, gameObject != null ? gameObject.name : "GO==null");
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return PhotonView.Get(this); }
        }
    }
}
