/*
 * Builds the Unity GameObjects for the tabletop: map rectangles, map squares, miniatures and
 * tokens. Each object takes its meshes from meshFactory and its materials from materialFactory.
 * Map rectangles are parented under mapRectsRoot. CreateMiniature puts together a base, a card, a
 * token base and a token face under the caller's miniature transform, then hands the two
 * visibility trackers to the miniature's SetUp. The tag and layer constants mark these parts so
 * other code can find them.
 */
using BraleTra.VirtualTabletop.Helpers;
using System;
using UnityEngine;
using TorvaTia;
using VTMB;
using VTS;
using ZalraDor;

public class ModelFactory : IModelFactory {
    public const string MiniBaseTag = "MiniBase";
    public const string MiniCardTag = "MiniCard";
    public const string TokenBaseTag = "TokenBase";
    public const string TokenFaceTag = "TokenFace";

    /// <summary>
    /// Layer indices used by miniature parts. The mask constants shift 1 by the index, so the
    /// visible mask is 1 &lt;&lt; 8 = 256 and the fog-of-war mask is 1 &lt;&lt; 9 = 512.
    /// </summary>
    public const int LayerMiniaturesVisible = 8;
    public const int LayerMiniaturesHiddenByFogOfWar = 9;
    public const int LayerMaskMiniaturesVisible = 1 << LayerMiniaturesVisible;
    public const int LayerMaskMiniaturesHiddenByFogOfWar = 1 << LayerMiniaturesHiddenByFogOfWar;

    GameObject mapRectsRoot;
    GameObject mapTotallingRectTemplate;
    IMaterialFactory materialFactory;
    MeshFactory meshFactory;
    ISettings settings;

    public ModelFactory(
        GameObject mapRectsRoot,
        GameObject mapTotallingRectTemplate,
        IMaterialFactory materialFactory,
        MeshFactory meshFactory,
        ISettings settings) {
        this.mapRectsRoot = mapRectsRoot;
        this.mapTotallingRectTemplate = mapTotallingRectTemplate;
        this.materialFactory = materialFactory;
        this.meshFactory = meshFactory;
        this.settings = settings;
    }

    public void CreateIsolatedMiniature(
        MiniatureIsolatedBehaviour isolatedMiniature,
        int size,
        Texture texture,
        Guid assetID,
        Guid guid,
        IMultiplayerManager multiplayer) {
    }

    /// <summary>
    /// Clones the template, then places it in the root's local space, mapping the Rect's x and y
    /// onto the ground plane's x and z at height 0. The factory passes itself to Init along with
    /// the shared square mesh pool.
    /// </summary>
    public IMapTotallingRect CreateMapTotallingRect(bool showGrid, Rect area, IArrayWrapper<GameObject> squareMeshPool) {
        GameObject mapRectGO = UnityEngine.Object.Instantiate(mapTotallingRectTemplate) as GameObject;
        mapRectGO.transform.SetParent(mapRectsRoot.transform);
        mapRectGO.transform.localPosition = new Vector3(area.x, 0f, area.y);

        MapTotallingRectBehaviour mapRect = mapRectGO.GetComponent<MapTotallingRectBehaviour>();

        mapRect.Init(
            area,
            false,
            showGrid,
            materialFactory,
            meshFactory,
            this,
            squareMeshPool);

        return mapRect;
    }

    /// <summary>
    /// Each rect gets its own mesh built from area, whereas squares share one mesh. The position is
    /// set in world space before parenting, and SetParent keeps world position by default, so the
    /// rect lands at (area.x, 0, area.y) in world space whatever the root's transform is.
    /// </summary>
    public IMapRect CreateMapRect(bool visible, bool showGrid, Rect area) {
        GameObject go = new GameObject();
        go.name = "MapRect";
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.mesh = meshFactory.CreateMapRect(area);
        MeshRenderer rend = go.AddComponent<MeshRenderer>();
        rend.sharedMaterial = materialFactory.MapRectVisibleWithGridMaterial;
        rend.castShadows = false;
        rend.receiveShadows = true;

        MapRectBehaviour mapRectBehaviour = go.AddComponent<MapRectBehaviour>();
        mapRectBehaviour.Init(materialFactory);
        mapRectBehaviour.Gridded = showGrid;

        go.transform.position = new Vector3(area.x, 0f, area.y);
        go.transform.SetParent(mapRectsRoot.transform);

        return mapRectBehaviour;
    }

    /// <summary>
    /// No position or parent is set here, so the caller must place the square. The square starts
    /// with the hidden material, and Gridded is applied only after Init has received the material
    /// factory.
    /// </summary>
    public IMapGrid CreateMapSquareHidden(bool showGrid) {
        GameObject go = new GameObject();
        go.name = "MapSquare";
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = meshFactory.MapSquare;
        MeshRenderer rend = go.AddComponent<MeshRenderer>();
        rend.sharedMaterial = materialFactory.MapSquareHiddenWithGridMaterial;
        rend.castShadows = false;
        rend.receiveShadows = true;
        MapGridBehaviour mapGridBehaviour = go.AddComponent<MapGridBehaviour>();
        mapGridBehaviour.Init(materialFactory);
        mapGridBehaviour.Gridded = showGrid;
        return mapGridBehaviour;
    }

    /// <summary>
    /// Only a MeshFilter is added, with no renderer or behaviour, so the object draws nothing on
    /// its own.
    /// </summary>
    public GameObject CreateMapSquareMeshOnly() {
        GameObject go = new GameObject("MapSquare");
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = meshFactory.MapSquare;
        return go;
    }

    /// <summary>
    /// All parts go on the visible miniature layer. The base sits at the miniature's origin, and
    /// the card is lifted by MiniatureBaseThickness so it rests on top of the base. The token base
    /// reuses the base material's colour, and the same texture goes on the card front, card back
    /// and token face.
    /// </summary>
    public void CreateMiniature(
        MiniatureBehaviour miniature,
        int size,
        Texture texture,
        Guid assetID,
        Guid guid,
        bool invisible,
        IMultiplayerManager multiplayer,
        string escapedName) {

        GameObject miniBase = new GameObject();
        miniBase.layer = LayerMiniaturesVisible;
        miniBase.tag = MiniBaseTag;

        miniBase.AddComponent<MeshFilter>();
        MeshFilter miniBaseMeshFilter = miniBase.GetComponent<MeshFilter>();
        miniBaseMeshFilter.sharedMesh = meshFactory.MiniatureBase(size);

        miniBase.AddComponent<MeshRenderer>();
        MeshRenderer miniBaseRenderer = miniBase.GetComponent<MeshRenderer>();
        miniBaseRenderer.sharedMaterial = materialFactory.MiniatureBaseMaterial;
        miniBaseRenderer.castShadows = true;
        miniBaseRenderer.receiveShadows = true;

        meshFactory.AddMiniatureBaseCollider(miniBase, size);

        GameObject miniCard = new GameObject();
        miniCard.layer = LayerMiniaturesVisible;
        miniCard.tag = MiniCardTag;

        miniCard.AddComponent<MeshFilter>();
        MeshFilter miniCardMeshFilter = miniCard.GetComponent<MeshFilter>();
        miniCardMeshFilter.sharedMesh = meshFactory.MiniatureCard(size);

        miniCard.AddComponent<MeshRenderer>();
        MeshRenderer miniCardRenderer = miniCard.GetComponent<MeshRenderer>();
        // Both card sides are given the texture through the renderer's materials array. Reading
        // that array gives this renderer its own material instances, so the texture does not
        // spread to other miniatures.
        miniCardRenderer.materials = new Material[] {
            materialFactory.MiniatureCardMaterial,
            materialFactory.MiniatureCardBackMaterial
        };
        miniCardRenderer.materials[0].mainTexture = texture;
        miniCardRenderer.materials[1].mainTexture = texture;
        miniCardRenderer.castShadows = true;
        miniCardRenderer.receiveShadows = true;

        meshFactory.AddMiniatureCardCollider(miniCard, size);

        miniCard.transform.position = new Vector3(0f, (float)meshFactory.MiniatureBaseThickness, 0f);

        VisibilityTrackerBehaviour miniCardVisibility = miniCard.AddComponent<VisibilityTrackerBehaviour>();


        GameObject tokenBase = CreateTokenBase(size, materialFactory.MiniatureBaseMaterial.color);
        GameObject tokenFace = CreateTokenFace(size, texture);

        VisibilityTrackerBehaviour tokenFaceVisibility = tokenFace.AddComponent<VisibilityTrackerBehaviour>();

        // Assigning parent keeps world position, so local positions and rotations are reset
        // afterwards to put each part relative to the miniature.
        miniBase.transform.parent = miniature.transform;
        miniCard.transform.parent = miniature.transform;
        tokenBase.transform.parent = miniature.transform;
        tokenFace.transform.parent = miniature.transform;

        miniBase.transform.localPosition = Vector3.zero;
        miniCard.transform.localPosition = new Vector3(0f, (float)meshFactory.MiniatureBaseThickness, 0f);
        miniCard.transform.localRotation = Quaternion.identity;
        tokenBase.transform.localPosition = Vector3.zero;
        tokenFace.transform.localPosition = Vector3.zero;
        tokenFace.transform.localRotation = Quaternion.identity;

        // SetUp receives the root GameObject of the miniature's hierarchy and the trackers on the
        // card and token face.
        miniature.SetUp(
            guid,
            miniature.transform.root.gameObject,
            size,
            assetID,
            multiplayer,
            escapedName,
            settings,
            miniCardVisibility,
            tokenFaceVisibility);
    }

    public Mesh CreateSilhouette(int size, Texture2D portrait) {
        return meshFactory.CreateMiniatureSilhouette(size, portrait);
    }

    /// <summary>
    /// Returns an unparented token on the visible layer, with a collider sized by size.
    /// </summary>
    public GameObject CreateTokenBase(
        int size,
        Color colour
        ) {
        GameObject tokenBase = new GameObject();
        tokenBase.layer = LayerMiniaturesVisible;
        tokenBase.tag = TokenBaseTag;

        tokenBase.AddComponent<MeshFilter>();
        MeshFilter tokenBaseMeshFilter = tokenBase.GetComponent<MeshFilter>();
        tokenBaseMeshFilter.sharedMesh = meshFactory.TokenBase(size);

        tokenBase.AddComponent<MeshRenderer>();
        MeshRenderer tokenBaseRenderer = tokenBase.GetComponent<MeshRenderer>();
        tokenBaseRenderer.material = materialFactory.MiniatureBaseMaterial; // Use a fresh instance.
        // Because the renderer holds its own material instance, the colour affects this token
        // only.
        tokenBaseRenderer.material.color = colour;
        tokenBaseRenderer.castShadows = true;
        tokenBaseRenderer.receiveShadows = true;

        meshFactory.AddTokenCollider(tokenBase, size);

        return tokenBase;
    }

    /// <summary>
    /// Reading material gives this face its own instance, so the texture is set per token. The face
    /// casts no shadows but receives them.
    /// </summary>
    public GameObject CreateTokenFace(
        int size,
        Texture texture
        ) {
        GameObject tokenFace = new GameObject();
        tokenFace.layer = LayerMiniaturesVisible;
        tokenFace.tag = TokenFaceTag;

        tokenFace.AddComponent<MeshFilter>();
        MeshFilter tokenFaceMeshFilter = tokenFace.GetComponent<MeshFilter>();
        tokenFaceMeshFilter.sharedMesh = meshFactory.TokenFace(size);

        tokenFace.AddComponent<MeshRenderer>();
        MeshRenderer tokenFaceRenderer = tokenFace.GetComponent<MeshRenderer>();
        tokenFaceRenderer.material = materialFactory.TokenFaceMaterial;
        tokenFaceRenderer.material.mainTexture = texture;
        tokenFaceRenderer.castShadows = false;
        tokenFaceRenderer.receiveShadows = true;

        return tokenFace;
    }
}
