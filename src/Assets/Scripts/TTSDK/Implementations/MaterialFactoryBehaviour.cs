/*
 * Serves the tabletop's materials through IMaterialFactory getters. Awake first fills every empty
 * inspector slot, then collects the four hidden map materials and snapshots their colours.
 * BlankOutHiddenGridMaterials and IlluminateHiddenGridMaterials switch those four between black
 * and the snapshot. Both read arrays that only Awake builds, so neither may be called before
 * Awake.
 */
using UnityEngine;

/// <summary>
/// The materials of the tabletop: one for each use, filled in by the scene. Any the scene leaves empty is made in
/// Awake as a plain diffuse material (the hidden and dark ones dimmed).
/// The materials of the squares hidden by fog of war are either illuminated (drawn with their own colour, so the GM
/// sees the map beneath) or blanked out (black, so players see nothing beneath).
/// </summary>
public class MaterialFactoryBehaviour : MonoBehaviour, IMaterialFactory
{
    #region Inspector Fields
    public Material mapNoGridMaterial;
    public Material mapWithGridMaterial;

    /// <summary>
    /// Only these four hidden map materials are recoloured after Awake; the visible, plain-map,
    /// miniature and token materials keep their colours.
    /// </summary>
    public Material mapRectHiddenMaterial;
    public Material mapRectHiddenWithGridMaterial;
    public Material mapRectVisibleMaterial;
    public Material mapRectVisibleWithGridMaterial;
    public Material mapSquareHiddenMaterial;
    public Material mapSquareHiddenWithGridMaterial;
    public Material mapSquareVisibleMaterial;
    public Material mapSquareVisibleWithGridMaterial;

    public Material miniatureBaseMaterial;
    public Material miniatureBaseDarkMaterial;
    public Material miniatureCardMaterial;
    public Material miniatureCardDarkMaterial;
    public Material miniatureCardBackMaterial;
    public Material miniatureCardBackDarkMaterial;

    public Material tokenFaceMaterial;
    #endregion

    #region Private Variables
    /// <summary>
    /// Shader looked up by name for every material Awake creates; Shader.Find only finds shaders
    /// that are included in the build.
    /// </summary>
    private const string DefaultShaderName = "Diffuse";
    private static readonly Color BlankedOutColour = Color.black;
    /// <summary>
    /// Half-intensity grey with full alpha: the default colour of created hidden and dark
    /// materials.
    /// </summary>
    private static readonly Color DimmedColour = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// The four hidden map materials in a fixed order; illuminatedColours is matched to it index by
    /// index.
    /// </summary>
    private Material[] hiddenGridMaterials;
    /// <summary>
    /// Lit colours captured once in Awake, before any blank-out, so that
    /// IlluminateHiddenGridMaterials can restore them. For example, a scene material set to white
    /// comes back white, and a created one comes back as (0.5, 0.5, 0.5, 1).
    /// </summary>
    private Color[] illuminatedColours;
    #endregion

    #region Unity Methods
    void Awake()
    {
        // Each result is stored back in its field, so the getters and the arrays below see the
        // created material, never null.
        mapNoGridMaterial = MaterialOrNew(mapNoGridMaterial, "MapNoGrid", Color.white);
        mapWithGridMaterial = MaterialOrNew(mapWithGridMaterial, "MapWithGrid", Color.white);

        mapRectHiddenMaterial = MaterialOrNew(mapRectHiddenMaterial, "MapRectHidden", DimmedColour);
        mapRectHiddenWithGridMaterial = MaterialOrNew(mapRectHiddenWithGridMaterial, "MapRectHiddenWithGrid", DimmedColour);
        mapRectVisibleMaterial = MaterialOrNew(mapRectVisibleMaterial, "MapRectVisible", Color.white);
        mapRectVisibleWithGridMaterial = MaterialOrNew(mapRectVisibleWithGridMaterial, "MapRectVisibleWithGrid", Color.white);
        mapSquareHiddenMaterial = MaterialOrNew(mapSquareHiddenMaterial, "MapSquareHidden", DimmedColour);
        mapSquareHiddenWithGridMaterial = MaterialOrNew(mapSquareHiddenWithGridMaterial, "MapSquareHiddenWithGrid", DimmedColour);
        mapSquareVisibleMaterial = MaterialOrNew(mapSquareVisibleMaterial, "MapSquareVisible", Color.white);
        mapSquareVisibleWithGridMaterial = MaterialOrNew(mapSquareVisibleWithGridMaterial, "MapSquareVisibleWithGrid", Color.white);

        miniatureBaseMaterial = MaterialOrNew(miniatureBaseMaterial, "MiniatureBase", Color.white);
        miniatureBaseDarkMaterial = MaterialOrNew(miniatureBaseDarkMaterial, "MiniatureBaseDark", DimmedColour);
        miniatureCardMaterial = MaterialOrNew(miniatureCardMaterial, "MiniatureCard", Color.white);
        miniatureCardDarkMaterial = MaterialOrNew(miniatureCardDarkMaterial, "MiniatureCardDark", DimmedColour);
        miniatureCardBackMaterial = MaterialOrNew(miniatureCardBackMaterial, "MiniatureCardBack", Color.white);
        miniatureCardBackDarkMaterial = MaterialOrNew(miniatureCardBackDarkMaterial, "MiniatureCardBackDark", DimmedColour);

        tokenFaceMaterial = MaterialOrNew(tokenFaceMaterial, "TokenFace", Color.white);

        // Built only after all the fills above, so the array holds the final materials and not the
        // inspector's nulls.
        hiddenGridMaterials = new Material[] {
            mapRectHiddenMaterial,
            mapRectHiddenWithGridMaterial,
            mapSquareHiddenMaterial,
            mapSquareHiddenWithGridMaterial
        };
        // The snapshot is taken once. A colour that other code gives these materials later is
        // overwritten by the next Illuminate call, which writes this snapshot back.
        illuminatedColours = new Color[hiddenGridMaterials.Length];
        for (int i = 0; i < hiddenGridMaterials.Length; ++i)
        {
            illuminatedColours[i] = hiddenGridMaterials[i].color;
        }
    }
    #endregion

    #region IMaterialFactory
    public Material MapNoGridMaterial { get { return mapNoGridMaterial; } }
    public Material MapWithGridMaterial { get { return mapWithGridMaterial; } }

    public Material MapRectHiddenMaterial { get { return mapRectHiddenMaterial; } }
    public Material MapRectHiddenWithGridMaterial { get { return mapRectHiddenWithGridMaterial; } }
    public Material MapRectVisibleMaterial { get { return mapRectVisibleMaterial; } }
    public Material MapRectVisibleWithGridMaterial { get { return mapRectVisibleWithGridMaterial; } }
    public Material MapSquareHiddenMaterial { get { return mapSquareHiddenMaterial; } }
    public Material MapSquareHiddenWithGridMaterial { get { return mapSquareHiddenWithGridMaterial; } }
    public Material MapSquareVisibleMaterial { get { return mapSquareVisibleMaterial; } }
    public Material MapSquareVisibleWithGridMaterial { get { return mapSquareVisibleWithGridMaterial; } }

    public Material MiniatureBaseMaterial { get { return miniatureBaseMaterial; } }
    public Material MiniatureBaseDarkMaterial { get { return miniatureBaseDarkMaterial; } }
    public Material MiniatureCardMaterial { get { return miniatureCardMaterial; } }
    public Material MiniatureCardDarkMaterial { get { return miniatureCardDarkMaterial; } }
    public Material MiniatureCardBackMaterial { get { return miniatureCardBackMaterial; } }
    public Material MiniatureCardBackDarkMaterial { get { return miniatureCardBackDarkMaterial; } }

    public Material TokenFaceMaterial { get { return tokenFaceMaterial; } }

    /// <summary>
    /// Sets all four to black while their lit colours stay in illuminatedColours, so repeating the
    /// call loses nothing.
    /// </summary>
    public void BlankOutHiddenGridMaterials()
    {
        foreach (Material material in hiddenGridMaterials)
        {
            material.color = BlankedOutColour;
        }
    }

    /// <summary>
    /// Writes the Awake snapshot back by index. Without a prior blank-out, it simply rewrites the
    /// same colours.
    /// </summary>
    public void IlluminateHiddenGridMaterials()
    {
        for (int i = 0; i < hiddenGridMaterials.Length; ++i)
        {
            hiddenGridMaterials[i].color = illuminatedColours[i];
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Returns the given material when set; otherwise it creates one on the Diffuse shader with
    /// this name and colour. Unity's == null also treats a destroyed material as empty. The caller
    /// must keep the return value, because reassigning the parameter does not change the caller's
    /// field.
    /// </summary>
    private static Material MaterialOrNew(Material material, string name, Color colour)
    {
        if (material == null)
        {
            material = new Material(Shader.Find(DefaultShaderName));
            material.name = name;
            material.color = colour;
        }
        return material;
    }
    #endregion
}
