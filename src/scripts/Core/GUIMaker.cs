/*
 * Measures and draws IMGUI labels, link buttons and toolbar glyphs using styles taken by index
 * from the current skin's customStyles. The size methods measure content with CalcSize and, when
 * it is wider than the space left, fix the width and take the wrapped height from CalcHeight;
 * callers pass that size back into the matching draw method. Toolbar cells and glyph labels share
 * one grid formula driven by GUISpec.Current. Animated glyphs come from offsetting a start
 * character by a frame index read from the clock. The class holds no fields of its own.
 */
using System;
using UnityEngine;
using TorvaTia;

//
// The GUIMaker distinguishes between two types of 'layout creation': drawing and determining size.
// These correspond 1-to-1 with the pair of methods GUI.Button[Skin](rect, content, style) and GUIStyle.CalcSize(content).
//
// Per-frame clients firstly determine the layout of GUI content. This requires knowing the minimum size of the content,
// as well as the maximum size that the container allows. This gives an absolute upper bound to the height required by
// the content and a logical height to the container itself (a page, for example). Once the size of the container is
// determined then we can factor that into the horizontal positionings in the content, because some forms of content
// are aligned to the container, such as right-aligned content.
//
public class GUIMaker : IGUIMaker {
	private const int		StyleIndexLabelToolbarFontSquareBold = 39;
	private const int		StyleIndexLabelCustomFont            = 40;

	/// <summary>
	/// Scales measured label sizes on both axes, so a 200x20 measurement becomes 210x21.
	/// </summary>
	private const float		SizeFudgeFactor = 1.05f;
	
	private const int		SpinnerCyclesPerSecond = 1;
	private const int		SpinnerFrames = 8;

	public const string		CharacterCloud = "\uF0C2";
	public const string		CharacterCloudDownload = "\uF0ED";
	public const string		CharacterCloudUpload = "\uF0EE";
	public const string		CharacterLocked = "\uF023";
	public const string		CharacterToggleOff = "\uF204";
	public const string		CharacterToggleOn = "\uF205";
	public const string		CharacterUnlocked = "\uF09C";

	public GUIMaker() {}
	public string CharacterExclamationCircle { get { return "\uF06A"; } }
	public string CharacterUser {get { return "\uF007"; }}
	public string CharacterUsers { get { return "\uF0C0"; } }
	
	//
	// Page Content
	//
	public GUIContent ContentForPageLabel(string text)  {
		string labelText = "<color=#402e22>" + text + "</color>";
		return new GUIContent(labelText);
	}
	
	public Vector2 ButtonLinkAlignedLeftSize(GUIContent content, float left, float pageMaxWidth) {
		float maxTotalWidth = pageMaxWidth-left;
		GUIStyle labelStyle = GUI.skin.customStyles[24];
      // Link sizes are not scaled by SizeFudgeFactor, unlike the label size methods.
      Vector2 size = labelStyle.CalcSize(content);
		
		// With pageMaxWidth 400 and left 100 the limit is 300; a natural width of 350 becomes
		// width 300 with the height wrapped to it.
		if (size.x > maxTotalWidth) {
			float height = labelStyle.CalcHeight(content, maxTotalWidth);
			size = new Vector2(maxTotalWidth, height);
		}
      
      return size;
	}

	public bool ButtonLinkAlignedLeftWithSize(GUIContent content, float left, float top, Vector2 size) {
      GUIStyle buttonStyle = GUI.skin.customStyles[24];
      Rect buttonRect = new Rect(left, top, size.x, size.y);
      return GUI.Button(buttonRect, content, buttonStyle);
	}
	
   public bool ButtonMainToolbarLeftFontFromTop(Vector2 viewOrigin, string text, int index, bool userInteractionIsEnabled) {
		return false;
   }
   
   public bool ButtonToolbarFromLeftTop(Vector2 viewOrigin, int fromLeft, int fromTop, string character, bool enabled) {
		return false;
   }
   
	public bool ButtonToolbarFromLeftTopCustom(Vector2 viewOrigin, int fromLeft, int fromTop, string character, bool userInteractionIsEnabled) {
		GUIStyle buttonStyle = GUI.skin.customStyles[2];

		// Each cell spans the button size plus a margin on both sides, offset by one margin; with
		// margin 4 and size 40, fromLeft 2 gives left = x + 4 + 2*48 = x + 100.
		float left = viewOrigin.x+GUISpec.Current.ToolbarButtonHorizontalMargin+fromLeft*(GUISpec.Current.ToolbarButtonSize+2*GUISpec.Current.ToolbarButtonHorizontalMargin);
		float top = viewOrigin.y+GUISpec.Current.ToolbarButtonVerticalMargin+fromTop*(GUISpec.Current.ToolbarButtonSize+2*GUISpec.Current.ToolbarButtonVerticalMargin);
		Rect buttonRect = new Rect(left, top, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		// The non-short-circuit & still calls GUI.Button when interaction is disabled, so the
		// button is drawn but its click is reported as false.
		bool result = GUI.Button(buttonRect, string.Empty, buttonStyle) & userInteractionIsEnabled;
		
		// Drawn after the empty button so the glyph renders on top, using the same cell formula as
		// above.
		LabelCustomFontToolbarFromLeftTop(viewOrigin, fromLeft, fromTop, character);
		
		return result;
	}
	
	/// <summary>
	/// Only the first character of start is used; its code point is shifted by index, and an empty
	/// start yields an empty string.
	/// </summary>
	private string CharacterAtIndex(string start, int index) {
		if (start.Length > 0) {
			char c = start[0];
			int i = (int)c;
			int d = i + index;
			char newC = (char)d;
			string s = newC.ToString();
			return s;
		}
		
		return string.Empty;
	}
	
	private int CharacterFrameIndex() {
	   // A spinner.
		float progress = 1f * (DateTime.UtcNow.Millisecond%1000.0f) / 1000.0f;		// normalised [0..1)
		// For example 437 ms gives 0.437 * 8 = 3.496, which floors to frame 3.
		int frameIndex = Mathf.FloorToInt(progress * SpinnerFrames);					// index in [0..SpinnerFrames)
		
		return frameIndex;
	}

	public string CharacterDownloading() {
		int frameIndex = CharacterFrameIndex();
		return CharacterAtIndex("\uE605", frameIndex);
	}

	public string CharacterSpinner() {
		int frameIndex = CharacterFrameIndex();
		return CharacterAtIndex("\uE60D", frameIndex);
	}	

	public string CharacterSyncing() {
		int frameIndex = CharacterFrameIndex();
		return CharacterAtIndex("\uE615", frameIndex);
	}	

	public void DrawButtonLinkAlignedLeft(GUIContent content, float left, float top, Vector2 size, string url) {
      GUIStyle buttonStyle = GUI.skin.customStyles[24];
      Rect buttonRect = new Rect(left, top, size.x, size.y);
		if (GUI.Button(buttonRect, content, buttonStyle)) {
			// Only a click with a non-empty url opens it; an empty url makes the button inert.
			if (url.Length > 0) {
				Application.OpenURL(url);
			}
		}
	}

	public void DrawLabelAlignedCentre(GUIContent content, float left, float top, Vector2 size) {
      GUIStyle labelStyle = GUI.skin.customStyles[(int)GUIStyleID.MessageLabel];
      Rect boxRect = new Rect(left, top, size.x, size.y);
		GUI.Label(boxRect, content, labelStyle);
	}

	public void DrawLabelAlignedTopLeft(GUIContent content, float left, float top, Vector2 size) {
      GUIStyle labelStyle = GUI.skin.customStyles[15];
      Rect boxRect = new Rect(left, top, size.x, size.y);
		GUI.Label(boxRect, content, labelStyle);
	}

	public Vector2 LabelAlignedCentreSize(GUIContent content, float maxWidth, out float left) {
		GUIStyle labelStyle = GUI.skin.customStyles[(int)GUIStyleID.MessageLabel];
      Vector2 size = labelStyle.CalcSize(content);
		// The clamp below replaces the scaled size, so a wrapped label loses the extra 5 percent.
		size *= SizeFudgeFactor;
		
		if (size.x > maxWidth) {
			float height = labelStyle.CalcHeight(content, maxWidth);
			size = new Vector2(maxWidth, height);
		}
		
		// Position the text so it's in the middle
		left = (maxWidth-size.x) * 0.5f;
		
      return size;
	}

	public Vector2 LabelAlignedLeftSize(GUIContent content, float left, float maxTotalWidth) {
		GUIStyle labelStyle = GUI.skin.customStyles[15];
      Vector2 size = labelStyle.CalcSize(content);
		size *= SizeFudgeFactor;
		
		// The limit is the width remaining to the right of left, not maxTotalWidth itself.
		float maxWidth = maxTotalWidth-left;
		
		if (size.x > maxWidth) {
			float height = labelStyle.CalcHeight(content, maxWidth);
			size = new Vector2(maxWidth, height);
		}
		
      return size;
	}

	public void LabelCustomFont(float left, float top, float size, string character) {
		string colour = "#d42221";
		GUIContent contentForFont = new GUIContent("<color=" + colour + ">" + character + "</color>");
		GUIStyle style = GUI.skin.customStyles[StyleIndexLabelCustomFont];
		Vector2 contentSize = style.CalcSize(contentForFont);
		
		// Centres the content in a square of side size; a 20x30 glyph in a 40 square is offset 10
		// across and 5 down, and larger content gets a negative offset.
		float unusedV = size-contentSize.y;
		float noFudgeTopV = unusedV/2;

		float t = top + noFudgeTopV;
		
		float unusedH = size-contentSize.x;
		float noFudgeLeftH = unusedH/2;
		
		float l = left + noFudgeLeftH;

		Rect rect = new Rect(l, t, contentSize.x, contentSize.y);
		GUI.Label(rect, contentForFont, style);
	}

	public void LabelCustomFontToolbarFromLeftTop(Vector2 viewOrigin, int fromLeft, int fromTop, string character) {
		// Same cell placement as ButtonToolbarFromLeftTopCustom, so the glyph lines up with its
		// button.
		float left = viewOrigin.x+(GUISpec.Current.ToolbarButtonSize+2*GUISpec.Current.ToolbarButtonHorizontalMargin)*fromLeft+GUISpec.Current.ToolbarButtonHorizontalMargin;
		float top = viewOrigin.y+(GUISpec.Current.ToolbarButtonSize+2*GUISpec.Current.ToolbarButtonVerticalMargin)*fromTop+GUISpec.Current.ToolbarButtonVerticalMargin;
		LabelCustomFont(left, top, GUISpec.Current.ToolbarButtonSize, character);
	}

	public bool ToggleToolbarFromLeftTop(Vector2 viewOrigin, int fromLeft, int fromTop, string character, bool previousOn, out bool on) {
		on = false;
		return false;
	}
}
