/*
 * Stores a fog-of-war square's two flags, gridded and visible, purely in which of four shared
 * materials from the IMaterialFactory its renderer uses. Each getter decodes its flag by comparing
 * the current material. Each setter reads the other flag back the same way and assigns the
 * material for the combined pair. Init must supply the factory before either property is touched,
 * or the comparisons dereference a null field.
 */
using UnityEngine;
using ZalraDor;

/*
 * This class is used to control the colour of the little squares that represent our fog of war.
 * We could set the colour directly in code, but it'd be one or two lines of code whereas the material does it more simply with just the name.
 */
public class MapGridBehaviour : GameObjectWrapperBehaviour, IMapGrid
{
    /// <summary>
    /// Source of the four square materials; set only by Init.
    /// </summary>
    IMaterialFactory materials;
    #region IMapGrid Members
    
    public bool Gridded
    {
        get
        {
            Material material = gameObject.renderer.sharedMaterial;
            // A material outside the four, such as one in place before the first set, reads as not
            // gridded and, by the same test, not visible.
            return material == materials.MapSquareHiddenWithGridMaterial
                    ||
                    material == materials.MapSquareVisibleWithGridMaterial;
        }
        set
        {
            // Visibility is read back from the material before it is replaced, so setting Gridded
            // true on a square showing the visible material picks the visible-with-grid one.
            if (value)
            {
                if (this.Visible)
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareVisibleWithGridMaterial;
                }
                else
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareHiddenWithGridMaterial;
                }
            }
            else
            {
                if (this.Visible)
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareVisibleMaterial;
                }
                else
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareHiddenMaterial;
                }
            }
        }
    }   
    
    public bool Visible
    {
        get
        {
            Material material = gameObject.renderer.sharedMaterial;
            return material == materials.MapSquareVisibleWithGridMaterial
                            ||
                material == materials.MapSquareVisibleMaterial;
        }
        set
        {
            SafeDebug.Log("MapGridBehaviour.Visible = " + value);
            if (value)
            {
                if (this.Gridded)
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareVisibleWithGridMaterial;
                }
                else
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareVisibleMaterial;
                }
            }
            else
            {
                if (this.Gridded)
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareHiddenWithGridMaterial;
                }
                else
                {
                    gameObject.renderer.sharedMaterial = materials.MapSquareHiddenMaterial;
                }
            }
        }
    }
    #endregion

    #region MonoBehaviour Members

    void Start()
    {

    }       

    void Update()
    {
        
    }
    #endregion
    #region Init
    public void Init(IMaterialFactory materials)
    {
        this.materials = materials;
    }
    #endregion // Init
}
