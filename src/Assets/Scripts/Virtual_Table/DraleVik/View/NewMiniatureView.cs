/*
 * Drives a "new miniature" form with a name field, a size field and a preview of the chosen
 * portrait. OnGUI handles Back and Save, then stacks the name row, the size row and their error
 * rows downward from the page top, and centres the portrait in the space left below. Save
 * validates the name and size, turns the size text into a size category, sanitizes the name and
 * raises SaveEvent with the portrait. ShowError lets outside code show a message under the name
 * field.
 */
using UnityEngine;
using TorvaTia;
using ZalraDor;
using System;

public class NewMiniatureView : GUIView, INewMiniatureView, IView, IVisualOnlyView
{
    private const string NameTitle = "Name";

    private const string SizeError = "Size must be 1 - 9 or 0.5.";

    private const string SizeTitle = "Size";

    private const string SizeSuffix = "square(s)";

    private const float MiniCardTopOverflowFraction = 0.325f;

    private const float MiniCardSideOverflowFraction = 0.253f;

    private string name;

    private string sizeText;

    /// <summary>
    /// Size category sent on save: 1 to 9 for those square counts, or 0 for half a square.
    /// </summary>
    private int sizeCategory;

    private Texture2D portrait;
    
    private string portraitFilename;

    private bool isNameError;

    private bool isSizeError;

    private string errorText;

    private Texture2D transparentBackgroundTexture;


    public NewMiniatureView(Texture2D portrait, string portraitFilename) : base()
    {
        name = string.Empty;

        sizeText = "1";
        sizeCategory = 1;

        this.portrait = portrait;
        this.portraitFilename = portraitFilename;

        isNameError = false;
        isSizeError = false;
        errorText = string.Empty;
    }

    public event GUIEventHandler BackEvent;

    public event NewPortraitEventHandler SaveEvent;
	
    public override void OnGUI()
    {
		// Logs only on every 60th frame to limit output from a per-frame method.
		if (Time.frameCount % 60 == 0)
		{
			SafeDebug.Log("NewMiniatureView.OnGUI() frame: " + Time.frameCount);
		}
		
        base.OnGUI();
        DrawViewWithTopToolbar("New Miniature");

        // - Back Button
        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                BackEvent(this, EventArgs.Empty);
            }
        }

        // - Save Button
        if (ButtonToolbarText("Save"))
        {
            if (portrait != null)
            {
                if (SaveEvent != null)
                {
                    // Validation runs before layout, so an error row it raises is drawn in this
                    // same pass.
                    if (MiniatureParametersAreValid())
                    {
                        // Sanitize the user input
                        var sanitizer = new Sanitizer();
                        string sanitizedName = sanitizer.EscapeUserInput(name);
                        
                        // WARNING: In this context the eBoardPieceFormFactor.Card might not be meaningful.
                        SaveEvent(this, new NewPortraitEventArgs(sanitizedName, portraitFilename, 
                            portrait, sizeCategory, eBoardPieceFormFactor.Card));
                    }
                }
            }
        }
        
        GUIStyle errorLabelStyle = GUI.skin.customStyles[13];
        float errorSectionWidth = Screen.width * 0.5f;
        GUIContent errorContent = new GUIContent(errorText);
        float errorSectionHeight = errorLabelStyle.CalcHeight(errorContent, errorSectionWidth);

        // - Name Field
        float labelHeight;
		LabelAlignedTopRightFitted(new Vector2(Screen.width * 0.5f, GUISpec.Current.PageContentTop),
			NameTitle, LabelRightAlignedStyleName, out labelHeight);
        name = TextFieldAlignedTopLeft(new Vector2(Screen.width * 0.5f, 
			GUISpec.Current.PageContentTop), Screen.width * 0.4f, name);

        float y = GUISpec.Current.PageContentTop 
			+ LabelSize(NameTitle, LabelRightAlignedStyleName).y;
        if (isNameError)
        {
            GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
                errorContent, errorLabelStyle);
            y += errorSectionHeight;
        }

        LabelAlignedTopRightFitted(new Vector2(Screen.width * 0.5f, y),
            SizeTitle, LabelRightAlignedStyleName, out labelHeight);
        LabelAlignedTopLeftFitted(new Vector2(
			Screen.width * 0.5f + GUISpec.Current.NewMiniatureSizeFieldWidth + GUISpec.Current.LabelHorizontalMargin, y), SizeSuffix, LabelLeftAlignedStyleName, out labelHeight);
        sizeText = TextFieldAlignedTopLeft(new Vector2(Screen.width * 0.5f, 
			y), GUISpec.Current.NewMiniatureSizeFieldWidth, sizeText, 8);
        y += LabelSize(SizeTitle, LabelRightAlignedStyleName).y;
        if (isSizeError)
        {
            GUI.Label(new Rect(Screen.width * 0.5f, y, errorSectionWidth, errorSectionHeight),
                errorContent, errorLabelStyle);
            y += errorSectionHeight;
        }

		// - Image

		float visibleHeight = Screen.height - y - 2f * GUISpec.Current.LabelVerticalMargin;
		// The portrait is drawn with a 3:4 aspect, capped by the space below the form and by the
		// device's portrait size.
		float portraitHeight = 
            Mathf.Min(visibleHeight, DeviceSpec.Current.MiniaturePortraitSize);
		float portraitWidth = portraitHeight * 0.75f;

		// Centres the portrait vertically in the space between the form and the screen bottom.
		float topOffset = (Screen.height - y - portraitHeight) * 0.5f;

		// The texture coordinates show the middle 75% of the image's width, from 0.125 to 0.875,
		// matching the 0.75 aspect of the drawn rectangle.
		TextureAlignedTopCentre(new Vector2(Screen.width * 0.5f, y + topOffset),
            new Vector2(portraitWidth, portraitHeight), portrait, new Rect(0.125f, 0.0f, 0.75f, 1f));
    }

    private void DrawOverlay(Rect screenPosition)
    {
        // The number of tiles across the rectangle: a 512-wide rectangle with a 128-wide texture
        // repeats 4 times.
        float repeatU = screenPosition.width / transparentBackgroundTexture.width;
        float repeatV = screenPosition.height / transparentBackgroundTexture.height;

        // GUI.DrawTexture() is down-left-right-UP, but
        // GUI.DrawTextureWithTexCoords() is down-left-right-DOWN
        // resulting in the need to invert the V coordinates.
        Vector2 screenUVOrigin = new Vector2(screenPosition.x, screenPosition.y + screenPosition.height);
        // Starts the texture coordinates from the rectangle's bottom-left so the tiling lines up
        // with screen position.
        Vector2 texUVOrigin = BackgroundTexCoordFromScreenCoord(screenUVOrigin);
        Rect texCoords = new Rect(texUVOrigin.x, texUVOrigin.y, repeatU, repeatV);
        GUI.DrawTextureWithTexCoords(screenPosition, 
            transparentBackgroundTexture, texCoords);
    }

	protected override void LoadTextures()
	{
		base.LoadTextures();
		// If the "Scripts" object or its GUITextures component is missing, the transparent texture
		// stays null.
		GameObject scripts = GameObject.Find("Scripts");
		if (scripts != null)
		{
			GUITextures guiTextures = scripts.GetComponent<GUITextures>();
			if (guiTextures != null)
			{
				transparentBackgroundTexture = guiTextures.TransparentBackgroundForScale(
					GUISpec.Current.Scale);
			}
		}
	}

    private bool MiniatureParametersAreValid()
    {
        isNameError = false;
        isSizeError = false;

        if (name.Length == 0)
        {
            isNameError = true;
            errorText = "Enter a name";
            return false;
        }

        float sizeValidation = 0f;

        // int.TryParse writes sizeCategory even when it fails, so the field only holds a usable
        // value after this method returns true.
        if (Int32.TryParse(sizeText, out sizeCategory))
        {
            // Whole numbers outside 1..9, such as "12", are rejected.
            if (sizeCategory < 1 || sizeCategory > 9)
            {
                isSizeError = true;
                errorText = SizeError;
                return false;
            }
        }
        else if (Single.TryParse(sizeText, out sizeValidation))
        {
            // Only a value of about 0.5 is accepted, such as "0.5" or "0.50", and it maps to
            // category 0.
            if (Mathf.Approximately(sizeValidation, 0.5f))
            {
                sizeCategory = 0;
            }
            else
            {
                isSizeError = true;
                errorText = SizeError;
                return false;
            }
        }
        else
        {
            isSizeError = true;
            errorText = SizeError;
            return false;
        }

        return true;
    }
	
	private Vector2 BackgroundTexCoordFromScreenCoord(Vector2 screenCoord)
	{
		// Maps a screen point to background texture coordinates wrapped into [0, 1); x = 300 over
		// a 256-wide texture gives 0.171875. v is measured from the screen bottom.
		float u = (screenCoord.x / backgroundTexture.width) % 1f;
		float v = ((Screen.height - screenCoord.y) / backgroundTexture.height) % 1f;
		return new Vector2(u, v);
	}
	
	public void ShowError(string errorDescription)
	{
		// Uses the name error slot, so the message is drawn under the name field until the next
		// validation clears it.
		isNameError = true;
		errorText = errorDescription;
	}
}
