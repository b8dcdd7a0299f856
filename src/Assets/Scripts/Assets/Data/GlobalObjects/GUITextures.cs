/*
 * Supplies parchment background textures for GUI drawing in an opaque and a half-transparent
 * variant, each at normal and double resolution. Callers pass a display scale to
 * BackgroundForScale or TransparentBackgroundForScale, and a scale above 1 selects the @2x
 * texture. Each texture is loaded from Resources the first time it is read and then kept in its
 * field.
 */
using UnityEngine;
using ZalraDor;

public class GUITextures: MonoBehaviour
{
    /// <summary>
    /// Unity serializes this public field, so a texture assigned in the inspector is used as is and
    /// the parchment resource is never loaded for it.
    /// </summary>
    public Texture2D background;
    private Texture2D background2x;
    private Texture2D transparentBackground;
    private Texture2D transparentBackground2x;

    public GUITextures()
    {
    }

    private Texture2D Background
    {
        get
        {
            // Resources.Load gives null when the resource is missing, and the as-cast gives null
            // when it is not a Texture2D. While the field stays null, every access loads and logs
            // again.
            if (background == null)
            {
                SafeDebug.Log("Loading parchment.");
                background = Resources.Load("parchment") as Texture2D;
            }
            return background;
        }
    }

    private Texture2D Background2x
    {
        get
        {
            if (background2x == null)
            {
                SafeDebug.Log("Loading parchment@2x.");
                background2x = Resources.Load("parchment@2x") as Texture2D;
            }

            // When no @2x asset exists, this returns whatever the background field holds at that
            // moment.
            if (background2x == null)
            {
                return background;
            }
            return background2x;
        }
    }

    private Texture2D TransparentBackground
    {
        get
        {
            if (transparentBackground == null)
            {
                SafeDebug.Log("Loading parchment50pc.");
                transparentBackground = Resources.Load("parchment50pc") as Texture2D;
            }
            return transparentBackground;
        }
    }

    private Texture2D TransparentBackground2x
    {
        get
        {
            if (transparentBackground2x == null)
            {
                SafeDebug.Log("Loading parchment50pc@2x.");
                transparentBackground2x = Resources.Load("parchment50pc@2x") as Texture2D;
            }
            return transparentBackground2x;
        }
    }

    private void Start ()
    {
    }
	
	private void Update ()
    {
    }

    public Texture2D BackgroundForScale(float scale)
    {
        // A scale of exactly 1 or below, including zero and negative values, picks the normal
        // texture. Scales such as 1.5 or 2 pick the @2x one.
        if (scale > 1)
        {
            return Background2x;
        }
        return Background;
    }

    public Texture2D TransparentBackgroundForScale(float scale)
    {
        if (scale > 1)
        {
            return TransparentBackground2x;
        }
        return TransparentBackground;
    }
}
