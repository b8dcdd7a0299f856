/*
 * Holds a MiniatureState and a MiniatureEngine for a networked miniature object, and keeps the
 * object's transform matched to whatever state it is given. Init stores the engine, assigns the
 * state (which moves the object) and records the four tagged direct children.
 */
using Photon;
using TorvaTia;
using UnityEngine;

public class MiniatureIsolatedBehaviour : Photon.MonoBehaviour, IMiniatureIsolatedBehaviour
{
    #region Variables

    private GameObject miniBase;
    private GameObject miniCard;
    private GameObject tokenBase;
    private GameObject tokenFace;

    private MiniatureEngine miniatureEngine;
    private MiniatureState state;
    #endregion

    #region Constructors

    public MiniatureIsolatedBehaviour()
    {

    }

    #endregion

    #region Properties

    public bool InTopDownMode { get; set; }

    public MiniatureState State
    {
        get
        {
            return state;
        }
        // Assigning moves and turns the transform at once to the state's Position and Rotation; a
        // null value throws.
        set
        {
            state = value;
            transform.position = state.Position;
            transform.rotation = state.Rotation;
        }
    }

    #endregion

    #region Methods
    void Start()
    {

    }

    public void Init(MiniatureState state, MiniatureEngine miniatureEngine)
    {
        this.miniatureEngine = miniatureEngine;
        State = state;

        // MiniBase, MiniCard, TokenBase, TokenFace set up in inspector
        foreach (Transform child in transform)
        {
            GameObject childGO = child.gameObject;
            if (childGO.CompareTag("MiniBase"))
            {
                miniBase = childGO;
            }
            else if (childGO.CompareTag("MiniCard"))
            {
                miniCard = childGO;
            }
            else if (childGO.CompareTag("TokenBase"))
            {
                tokenBase = childGO;
            }
            else if (childGO.CompareTag("TokenFace"))
            {
                tokenFace = childGO;
            }
        }
    }

    public void ClearTextures()
    {
    }

    public void UpdateTexture(Texture2D texture, Mesh silhouetteMesh)
    {
    }

    public void PutInTopDownMode()
    {
    }

    void Update()
    {
    }

    void LateUpdate()
    {
    }
    #endregion
}
