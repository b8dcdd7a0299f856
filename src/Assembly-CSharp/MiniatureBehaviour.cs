/*
 * Drives a networked board piece that is shown either as a standing card on a base or as a flat
 * top-down token. It swaps between normal and dark materials while keeping each face's texture,
 * and keeps the miniature's label in step with what the camera can see. SetUp stores the four
 * tagged child objects and two visibility trackers. InitSecondary then builds the MiniatureState
 * and MiniatureInternal that every later call shares and hooks up the trackers, so both must run,
 * in that order, before the other members are used. Each asynchronous move runs the base move,
 * then the label and fog-of-war update, and only then the caller's completion.
 */
using UnityEngine;
using System;
using ZalraDor;

public class MiniatureBehaviour : TorvaTia.BoardPieceBehaviour, IMiniature, IEquatable<IMiniatureInfo>
{
    #region Variables

    /// <summary>
    /// The standing form is miniBase plus miniCard and the top-down form is tokenBase plus
    /// tokenFace. EnableRenderingAndRaycastHits and RenderTopDown always activate one pair and
    /// deactivate the other, so all four must have been found in SetUp or those calls throw.
    /// </summary>
    private GameObject miniBase;
    private GameObject miniCard;
    private GameObject tokenBase;
    private GameObject tokenFace;

    /// <summary>
    /// Holds the current form, written by EnableRenderingAndRaycastHits, RenderTopDown and SetDark.
    /// LabelBottomCentrePosition reads it to choose between a token-edge and an above-card label
    /// position.
    /// </summary>
    private bool topDown;

    /// <summary>
    /// There is one tracker per form. The label is removed only when both report hidden, and it is
    /// re-added when either reports visible.
    /// </summary>
    private IVisibilityTracker cardVisibility;
    private IVisibilityTracker tokenVisibility;
    /// <summary>
    /// Both are null until InitSecondary, and every property that reads or writes state throws
    /// before then.
    /// </summary>
    private MiniatureInternal miniatureInternal;
    private MiniatureState state;

    #endregion

    #region Constructors

    public MiniatureBehaviour()
        : base()
    {
    }

    #endregion

    #region Properties

    public bool Invisible
    {
        get
        {
            return state.Invisible;
        }
        set
        {
            state.Invisible = value;
        }
    }

    /// <summary>
    /// The getter asks MiniatureInternal, which dims the stored colour while the miniature is dark.
    /// The private setter writes the undimmed colour into state.
    /// </summary>
    public Color32 LabelColour 
    { 
        get
        {
            return miniatureInternal.GetLabelColour(state);
        }
        private set 
        {
            state.LabelColour = value;
        } 
    }

    public bool Locked
    {
        get
        {
            return state.Locked;
        }
        set
        {
            state.Locked = value;
        }
    }

    public string EscapedLabelText { get; set; }

    /// <summary>
    /// Stored in state, so it can only be used after InitSecondary has run.
    /// </summary>
    protected override bool MovedOthersMini
    {
        get
        {
            return state.MovedOthersMini;
        }
        set
        {
            state.MovedOthersMini = value;
        }
    }

    /// <summary>
    /// Fixed at Card and copied into the MiniatureState that InitSecondary creates.
    /// </summary>
    public override eBoardPieceFormFactor PreferredFormFactor
    {
        get { return eBoardPieceFormFactor.Card; }
    }

    /// <summary>
    /// False after SetUp, and set true only by UpdateTexture once a silhouette mesh has replaced
    /// the card mesh.
    /// </summary>
    public bool SilhouetteHasBeenCutOut { get; private set; }

    /// <summary>
    /// For generating the size of label to display with the miniature
    /// </summary>
    public int SizeCategory
    {
        get
        {
            return sizeCategory;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Must run before InitSecondary. The loop looks only at the direct children of the hierarchy
    /// root and skips children without one of the four tags; when two children share a tag, the
    /// last one wins. It also resets the silhouette flag and the top-down form.
    /// </summary>
    public void SetUp(Guid guid, GameObject root, int size, Guid assetID, IMultiplayerManager multiplayer, string escapedName, ISettings settings,
        IVisibilityTracker cardVisibility, IVisibilityTracker tokenVisibility)
    {       
        base.SetUp(guid, root, size, assetID, multiplayer, settings);

        // MiniBase, MiniCard, TokenBase, TokenFace set up in inspector
        foreach (Transform child in transform.root)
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

        EscapedLabelText = escapedName;
        
        SilhouetteHasBeenCutOut = false;

        topDown = false;

        this.cardVisibility = cardVisibility;
        this.tokenVisibility = tokenVisibility;
    }

    /// <summary>
    /// Needs SetUp first, since it reads Guid, AssetID and sizeCategory set by the base and
    /// initialises the trackers stored there.
    /// </summary>
    public void InitSecondary(IMiniatureFogOfWar miniFogOfWar, ILabelReactor labelReactor, bool invisible, bool locked, IAsyncQueue<ITabletopController> tabletopControllerQueue)
    {
        base.InitSecondary(miniFogOfWar, tabletopControllerQueue);

        SafeDebug.Log("MiniatureBehaviour.InitSecondary() with Guid: " + Guid);

        // State is created before miniatureInternal and before the property assignments below,
        // because those setters write straight into it.
        state = new MiniatureState(Guid, AssetID, sizeCategory, PreferredFormFactor, labelReactor, miniFogOfWar);
        miniatureInternal = new MiniatureInternal(state);

        Invisible = invisible;
        LabelColour = Color.white;
        Locked = locked;        

        // Both trackers report to the same two handlers, which look at the pair together rather
        // than at the tracker that fired.
        cardVisibility.Init(OnAVisibilityTrackerBecameInvisible, OnAVisibilityTrackerBecameVisible);
        tokenVisibility.Init(OnAVisibilityTrackerBecameInvisible, OnAVisibilityTrackerBecameVisible);
    }

    public override void CleanUp()
    {
    }

    /// <summary>
    /// Turns off every mesh renderer, moves the hierarchy onto the hidden layer and then has
    /// MiniatureInternal drop the label. It searches only this transform and its descendants, while
    /// DisplayNormally walks from the root.
    /// </summary>
    public override void DisableRenderingAndRaycastHits(ITabletopController tabletopController)
    {
        SafeDebug.Log("MiniatureBehaviour.DisableRenderingAndRaycastHits()");

        base.DisableRenderingAndRaycastHits(tabletopController);

        // includeInactive is true, so renderers in the currently inactive form are disabled too.
        // The Transform search below also returns this object itself.
        MeshRenderer[] mrs = transform.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            mr.enabled = false;
        }

        Transform[] tfs = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform tf in tfs)
        {
            tf.gameObject.layer = ModelFactory.LayerMiniaturesHiddenByFogOfWar;
        }

        miniatureInternal.DisableRenderingAndRaycastHits(tabletopController, state);
    }

    /// <summary>
    /// Order matters here. EnableRenderingAndRaycastHits first re-enables renderers and the right
    /// form, then every renderer under the root gets the normal materials, and finally
    /// MiniatureInternal clears the dark flag and adds the label.
    /// </summary>
    public override void DisplayNormally(bool topDown, IMaterialFactory materials, ITabletopController tabletopController)
    {
        base.DisplayNormally(topDown, materials, tabletopController);
        
        EnableRenderingAndRaycastHits(topDown);

        MeshRenderer[] mrs = transform.root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            // The existing texture is read before the factory materials replace it, so the picture
            // survives the swap. Base renderers get no texture.
            Texture texture = null;
            if (mr.CompareTag("MiniCard") || mr.CompareTag("TokenFace"))
            {
                texture = mr.materials[(int)eMaterial.MinaturePNG].mainTexture;
            }
            if (mr.CompareTag("MiniCard"))
            {
                Material[] mats = mr.materials;
                mats[(int)eMaterial.MinaturePNG] = materials.MiniatureCardMaterial;
                mats[(int)eMaterial.MinaturePNGBack] = materials.MiniatureCardBackMaterial;
                mr.materials = mats;


                // Renderer.materials returns this renderer's own material instances, so writing
                // the texture here leaves the shared factory materials untouched. The back face
                // shows the same texture as the front.
                mr.materials[(int)eMaterial.MinaturePNG].mainTexture = texture;
                mr.materials[(int)eMaterial.MinaturePNGBack].mainTexture = texture;
            }
            else if(mr.CompareTag("TokenFace"))
            {
                // The token face reuses the card material and takes the captured texture.
                mr.material = materials.MiniatureCardMaterial;
                mr.material.mainTexture = texture;
            }
            else if (mr.CompareTag("MiniBase") || mr.CompareTag("TokenBase"))
            {
                mr.material = materials.MiniatureBaseMaterial;
            }
        }

        miniatureInternal.DisplayNormally(topDown, tabletopController, state);
    }

    /// <summary>
    /// Records the form, enables every renderer, puts the hierarchy on the visible layer and
    /// activates one pair. For example, topDown true hides miniBase and miniCard and shows
    /// tokenBase and tokenFace.
    /// </summary>
    public override void EnableRenderingAndRaycastHits(bool topDown)
    {
        base.EnableRenderingAndRaycastHits(topDown);

        this.topDown = topDown;

        MeshRenderer[] mrs = transform.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            mr.enabled = true;
        }

        Transform[] tfs = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform tf in tfs)
        {
            tf.gameObject.layer = ModelFactory.LayerMiniaturesVisible;
        }

        if (topDown == true)
        {
            miniBase.SetActive(false);
            miniCard.SetActive(false);
            tokenBase.SetActive(true);
            tokenFace.SetActive(true);
        }
        else
        {
            miniBase.SetActive(true);
            miniCard.SetActive(true);
            tokenBase.SetActive(false);
            tokenFace.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the active pair like EnableRenderingAndRaycastHits, but leaves renderer enabling
    /// and layers as they are.
    /// </summary>
    public override void RenderTopDown(bool isTopDown)
    {
        base.RenderTopDown(isTopDown);

        topDown = isTopDown;
        if (isTopDown == true)
        {
            miniBase.SetActive(false);
            miniCard.SetActive(false);
            tokenBase.SetActive(true);
            tokenFace.SetActive(true);
        }
        else
        {
            miniBase.SetActive(true);
            miniCard.SetActive(true);
            tokenBase.SetActive(false);
            tokenFace.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the texture on every material slot of each card renderer and on the token face. Base
    /// renderers keep their material.
    /// </summary>
    public override void ClearTextures()
    {
        MeshRenderer[] mrs = transform.root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            if (mr.CompareTag("MiniCard"))
            {
                for(int i=0; i<mr.materials.Length; i++) // Both sides
                {
                    mr.materials[i].mainTexture = null;
                }
            }
            else if(mr.CompareTag("TokenFace"))
            {
                mr.material.mainTexture = null;
            }            
        }
    }

    public MiniatureBehaviour GetBehaviour()
    {
        return this;
    }

    /// <summary>
    /// Calculates the centre point place for the bottom of a label
    /// </summary>
    /// <param name="cameraUp"></param>
    /// <returns></returns>
    public Vector3 LabelBottomCentrePosition(Vector3 cameraUp)
    {
        // Dropping the vertical part leaves the camera's up direction lying on the table plane.
        cameraUp.y = 0;

        // When top-down, or when the camera's up is straight vertical, the label goes to the token
        // edge. Example: cameraUp (0, 0.6, 0.8) becomes (0, 0, 0.8) and normalises to (0, 0, 1),
        // so the label sits 0.12 above the root and 0.48 times the category size back along -z.
        // With a zero vector, Normalize leaves it zero and only the 0.12 lift applies.
        if (topDown == true || cameraUp.sqrMagnitude == 0)
        {
            cameraUp.Normalize();
            float radius = 0.48f * MeshFactory.SizeFromSizeCategory(sizeCategory);
            Vector3 labelWorldLocation = transform.root.position + new Vector3(0, 0.120f, 0) - cameraUp * radius;
            return labelWorldLocation;
        }

        // In the standing form, the label sits straight above the root, at the card's top height
        // for this size category plus 0.12.
        float cardTopHeight = MeshFactory.MiniatureCardHeightForSizeCategory(sizeCategory);
        float labelH = 0.120f + cardTopHeight;
        Vector3 labelWorldLocation2 = transform.root.position + new Vector3(0, labelH, 0);
        return labelWorldLocation2;
    }

    /// <summary>
    /// Unity's renderer visibility message; this one and OnBecameVisible only log.
    /// </summary>
    void OnBecameInvisible()
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "MiniatureBehavoiur.OnBecameInvisible()");
    }

    void OnBecameVisible()
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "MiniatureBehavoiur.OnBecameVisible()");
    }

    /// <summary>
    /// Queues label removal only when neither tracker is visible; if the card leaves view while the
    /// token is still seen, nothing is queued. The queued work uses whichever controller the queue
    /// supplies and signals onComplete afterwards.
    /// </summary>
    void OnAVisibilityTrackerBecameInvisible()
    {
        if(cardVisibility.IsVisible == false && tokenVisibility.IsVisible == false)
        {
            tabletopControllerQueue.Enqueue(
                delegate(ITabletopController tc, Action onComplete)
                {
                    miniatureInternal.OnBecameInvisible(tc, state);
                    onComplete();
                }
            );
        }
    }

    /// <summary>
    /// Mirrors the handler above: queues label addition whenever at least one tracker is visible.
    /// </summary>
    void OnAVisibilityTrackerBecameVisible()
    {
        if(cardVisibility.IsVisible == true || tokenVisibility.IsVisible == true)
        {
            tabletopControllerQueue.Enqueue(
                delegate(ITabletopController tc, Action onComplete)
                {
                    miniatureInternal.OnBecameVisible(tc, state);
                    onComplete();
                }
            );
        }
    }


    /// <summary>
    /// The caller's onComplete is handed on to MiniatureInternal, so it runs only after the base
    /// move, the label reaction and the fog-of-war check have all finished.
    /// </summary>
    public override void SetCurrentPositionAndRotationAsync(Vector3 position, Quaternion rotation, ITabletopController tabletopController, Action onComplete)
    {
        base.SetCurrentPositionAndRotationAsync(position, rotation, tabletopController,
            delegate()
            {
                miniatureInternal.SetCurrentPositionAndRotationAsync(this, position, rotation, tabletopController, onComplete, state);
            }
        );
    }

    /// <summary>
    /// Does the same material walk as DisplayNormally but with the dark materials, without
    /// re-enabling renderers or changing layers or active children. It records the form itself,
    /// then MiniatureInternal marks state dark and refreshes the label.
    /// </summary>
    public void SetDark(bool topDown, IMaterialFactory materials)
    {
        SafeDebug.Log("MiniatureBehaviour.SetDark()");

        base.SetDark(topDown, materials);

        this.topDown = topDown;

        MeshRenderer[] mrs = transform.root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            Texture texture = null;
            if (mr.CompareTag("MiniCard") || mr.CompareTag("TokenFace"))
            {
                texture = mr.materials[(int)eMaterial.MinaturePNG].mainTexture;
            }
            if (mr.CompareTag("MiniCard"))
            {
                Material[] mats = mr.materials;
                mats[(int)eMaterial.MinaturePNG] = materials.MiniatureCardDarkMaterial;
                mats[(int)eMaterial.MinaturePNGBack] = materials.MiniatureCardBackDarkMaterial;
                mr.materials = mats;


                mr.materials[(int)eMaterial.MinaturePNG].mainTexture = texture;
                mr.materials[(int)eMaterial.MinaturePNGBack].mainTexture = texture;
            }
            else if (mr.CompareTag("TokenFace"))
            {
                mr.material = materials.MiniatureCardDarkMaterial;
                mr.material.mainTexture = texture;
            }
            else if (mr.CompareTag("MiniBase") || mr.CompareTag("TokenBase"))
            {
                mr.material = materials.MiniatureBaseDarkMaterial;
            }
        }

        miniatureInternal.SetDark(topDown, state);
    }

    /// <summary>
    /// Runs the same chain as SetCurrentPositionAndRotationAsync (base move, then label and
    /// fog-of-war update, then onComplete), here wrapped in an extra delegate.
    /// </summary>
    public override void SetPositionAndRotationAsync(Vector3 position, Quaternion rotation, ITabletopController tabletopController, Action onComplete)
    {
        base.SetPositionAndRotationAsync(position, rotation, tabletopController,
            delegate()
            {
                miniatureInternal.SetPositionAndRotationAsync(this, position, rotation, tabletopController,
                    delegate()
                    {
                        onComplete();
                    }, state
                );
            }
        );
    }

    public override void SetPositionAsync(Vector3 position, ITabletopController tabletopController, Action onComplete)
    {
        base.SetPositionAsync(position, tabletopController,
            delegate()
            {
                miniatureInternal.SetPositionAsync(this, position, tabletopController, onComplete, state);
            }
        );
    }

    /// <summary>
    /// Skips the base implementation and leaves the whole visibility decision, including the force
    /// flag, to the fog-of-war service.
    /// </summary>
    public override void SetVisibilityAsync(bool force, ITabletopController tabletopController, Action onComplete)
    {
        miniFogOfWar.SetMiniatureVisibilityAsync(this, force, tabletopController, onComplete);
    }

    /// <summary>
    /// Used in conjunction with MapUtils.NearestSnapLocation(this, square), though this actually begins movement logic
    /// </summary>
    public void StartMovingTowardNearestSnapLocation()
    {
        // Finds the nearest square-grid location and starts moving there locally.
        Vector3 location = MapUtils.NearestSnapLocation(this, eGridType.Square);
        SetDestination(location);

        // When another player owns this miniature, the target is also sent to that owner through a
        // periodic RPC.
        if (IsMine == false)
        {
            EnqueuePeriodicRPC(MoveFromOtherPlayerRPCName, photonView.owner, new object[] { location });
        }
    }

    /// <summary>
    /// The card mesh is replaced only when a silhouette mesh is given, miniCard was found and it
    /// has a MeshFilter below it. The texture is then applied to every card material slot and to
    /// the token face, whether or not the mesh changed.
    /// </summary>
    public override void UpdateTexture(Texture2D texture, Mesh silhouetteMesh)
    {
        // silhouetteMesh == null for PNG miniatures but not necessarily only those (although they should always be)
        if (silhouetteMesh != null && miniCard != null)
        {
            SafeDebug.Log("Updating texure, miniCard != null");
            MeshFilter mf = miniCard.GetComponentInChildren<MeshFilter>();
            if (mf != null)
            {
                mf.mesh = silhouetteMesh;

                // Only way right now to know that this has been operated on for the shadow
                // because it has not been added to the result returned from the web processing layer.
                SilhouetteHasBeenCutOut = true; 
            }
        }

        MeshRenderer[] mrs = transform.root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            if(mr.CompareTag("MiniCard"))
            {
                for (int i = 0; i < mr.materials.Length; i++) // Both sides
                {
                    mr.materials[i].mainTexture = texture;
                }
            }
            else if(mr.CompareTag("TokenFace"))
            {
                mr.material.mainTexture = texture;
            }
        }
    }
    #endregion

    #region Interface: IMiniature

    /// <summary>
    /// These explicit interface members forward to the base-class members of the same names.
    /// </summary>
    void IMiniature.MoveToAsync(Vector3 location, ITabletopController tabletopController, Action onComplete)
    {
        MoveToAsync(location, tabletopController, onComplete);
    }

    Guid IMiniature.AssetID
    {
        get
        {
            return AssetID;
        }
    }

    bool IMiniature.Hidden
    {
        get
        {
            return Hidden;
        }
    }

    int IMiniature.PhotonViewID
    {
        get
        {
            return PhotonViewID;
        }
    }

    Vector3 IMiniature.Position
    {
        get { return Position; }
    }

    Transform IMiniature.transform
    {
        get 
        {
            return transform; 
        }
    }
    #endregion

    #region Interface: IMiniatureInfo

    /// <summary>
    /// Equality uses Guid alone. other is dereferenced directly, so a null argument throws.
    /// </summary>
    public bool Equals(IMiniatureInfo other)
    {
        return Guid == other.Guid;
    }

    CuratedColour IMiniatureInfo.Colour
    {
        get
        {
            return Colour;
        }
    }

    Vector3 IMiniatureInfo.Position
    {
        get
        {
            return Position;
        }
    }

    Quaternion IMiniatureInfo.Rotation
    {
        get
        {
            return Rotation;
        }
    }

    Guid ILabelledObject.Guid
    {
        get
        {
            return Guid;
        }
    }

    #endregion

    #region Interface: ILabelledObject

    bool ILabelledObject.IsVisible
    {
        get
        {
            return IsVisible;
        }
    }

    #endregion
}
