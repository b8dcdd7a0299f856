/*
 * Provides a base for Unity IMGUI screens: it slides or swaps a whole view on and off screen, and
 * it supplies helpers that draw toolbars, page buttons, labels, text fields and toggles. A caller
 * starts a transition with one of the StartTransition methods. Each OnGUI pass then moves
 * viewOrigin according to elapsed Time.time, draws a drop shadow on the relevant edge and, once
 * the duration has passed, flips the finished flags, re-enables interaction and calls the matching
 * hook. Most drawing helpers add viewOrigin to their positions so the view moves as one piece.
 * Sizes come from GUISpec.Current and from style measurements enlarged by a safety factor. OnGUI
 * ends by rerunning layout only when the screen size has changed.
 */
using TorvaTia;
using UnityEngine;
using SafeDebug = ZalraDor.SafeDebug;

/// <summary>
/// Implements IView and IVisualOnlyView. Subclasses extend it through the virtual hooks
/// (DetermineGUILayout, the On*Transition methods, Update, LateUpdate, LoadTextures) and draw with
/// the protected helpers.
/// </summary>
public class GUIView : IView, IVisualOnlyView
{
	/// <summary>
	/// Indices into GUI.skin.customStyles. The trailing comment on each names the style expected at
	/// that slot, so reordering the skin's custom styles changes what these draw with. Some styles
	/// are also referenced by name below, and the index and the name must resolve to the same
	/// style.
	/// </summary>
	public const int ButtonSymbolTransparentToolbarStyleIndex = 2; // "buttonfontawesometransparenttoolbar"
	public const int ButtonMinusPressedStyleIndex = 3; // "buttonnominuspressed"
	public const int BoxGridlineStyleIndex = 12; // "boxgridline"
	public const int LabelLeftAlignedStyleIndex = 15; // "labelleftaligned"
	public const int LabelCentredWordWrappedStyleIndex = 17; // "labelcentredwordwrapped"
	public const int ToolbarTitleStyleIndex = 19; // "labeltoolbartitle"
	public const int ButtonPopoverMinusStyleIndex = 20; // "buttonpopoverminus"
	public const int ButtonPopoverMinusPressedStyleIndex = 22; // "buttonpopoverminuspressed"
	public const int LabelLinkStyleIndex = 24; // "labellink"
	public const int LabelPageButtonSymbolStyleIndex = 25; // "labelpagebuttonsymbol"
	public const int LabelLinkHeaderFooterStyleIndex = 29; // "labellinkheaderfooter"
	protected const int AlertDialogStyleIndex = 31; // "boxalertdialog"

	public const int ButtonFontAwesomeStyleIndex = 35; // "buttonfontawesome"
	/// <summary>
	/// Multiplier applied to measured text sizes so labels and buttons get about 10% slack; a
	/// measured width of 100 becomes 110.
	/// </summary>
	protected const float DimensionFactorOfSafety = 1.1f;
	/// <summary>
	/// Length of every animated slide. OnGUI divides elapsed time by this value, so 0.1 seconds in
	/// is halfway through a slide.
	/// </summary>
	protected const float TransitionDuration = 0.2f; // seconds
	/// <summary>
	/// Name of Unity's built-in toggle style, looked up with GUI.skin.GetStyle in
	/// ToggleAlignedTopLeftFitted.
	/// </summary>
	protected const string BuiltInGUIStyleToggle = "Toggle";
	protected const string ButtonFontAwesomeStyleName = "buttonfontawesome";
	protected const string ButtonSymbolTransparentToolbarStyleName = "buttonfontawesometransparenttoolbar";
	protected const int LabelDebugLogStyleIndex = 6; // "labeldebuglog"
	protected const int BackButtonStyleIndex = 7; // "buttonbackarrow"
	protected const int PageTitleStyleIndex = 10; // "labelhuge"
	protected const int ButtonDebugLogStyleIndex = 11; // "buttondebuglog"
	protected const int LabelErrorUnderneathLeftAlignedStyleIndex = 13; // "labelerrorunderneath"
	protected const string LabelErrorUnderneathLeftAlignedStyleName = "labelerrorunderneath";
	protected const int ButtonPageLabelStyleIndex = 14; // "buttonpagelabel"
	protected const string ButtonPageLabelStyleName = "buttonpagelabel";
	protected const string LabelLeftAlignedStyleName = "labelleftaligned";
	protected const string LabelRightAlignedStyleName = "labelrightaligned";
	protected const int LabelNotificationIndicatorStyleIndex = 18; // "labelnotificationindicator"
	protected const int ButtonToolbarTextStyleIndex = 23; // "buttontoolbartext"
	protected const int ButtonPageTextStyleIndex = 28; // "buttonpagetext"
	protected const string BoxLogoStyleName = "boxlogo";
	protected const string BoxToolbarLeftStyleName = "boxtoolbarleft";
	protected const string BoxToolbarRightStyleName = "boxtoolbarright";
	protected const string BoxToolbarTransparentStyleName = "boxtoolbartransparent";

	/// <summary>
	/// Private-use code points that render as symbols only in styles whose font contains them, such
	/// as the one at ButtonFontAwesomeStyleIndex.
	/// </summary>
	protected const string CharacterAngleDown = "\uF107";
	protected const string CharacterAngleDownDouble = "\uF103"; // fa-angle-double-down
	protected const string CharacterAngleUp = "\uF106";
	protected const string CharacterAngleUpDouble = "\uF102";
	protected const string CharacterSymbolBack = "\uF053";
	protected const string CharacterSymbolCaretDown = "\uF0D7";
	protected const string CharacterSymbolCaretUp = "\uF0D8";
	protected const string CharacterSymbolCircle = "\uF111";
	protected const string CharacterSymbolGear = "\uF013";
	protected const string CharacterSymbolHome = "\uF015";
	protected const string CharacterSymbolMap = "\uF03E";
	public const string CharacterSymbolMinus = "\uF068";
	protected const string CharacterSymbolPlus = "\uF067";
	protected const string CharacterSymbolRight = "\uF054";
	protected const string CharacterSymbolSpinner = "\uF110";
	protected const string CharacterSymbolUser = "\uF007";
	protected const string CharacterSymbolUsers = "\uF0C0";
	protected const string CharacterSymbolHumanoid = "\uF183";
	/// <summary>
	/// Hex colours spliced into rich-text color tags. The helpers use the public aliases
	/// PageTextColour, ToolbarItemColour and TransparentToolbarItemColour, plus
	/// ToolbarItemBackgroundColour for text outlines.
	/// </summary>
	private const string HelmetColour = "#ec2625";
	private const string HelmetColourDark = "#751212";
	private const string HelmetColourDarkish = "#b01c1b";
	private const string HelmetColourDark90Red = "#d42221";
	private const string HelmetColourLight = "#f59291";
	private const string StoneLight = "#8394a2";
	private const string ThemeColour = "#5b7284";
	private const string ThemeColourLight = "#bf8b66";
	private const string ThemeColourDark = "#402e22";
	public const string PageTextColour = ThemeColourDark;
	public const string ToolbarItemColour = "#bf8b66";
	public const string TransparentToolbarItemColour = HelmetColourDark90Red;
	private const string ToolbarItemBackgroundColour = "#000000";
	private const string ToolbarTitleColour = "#bf8b66";

	/// <summary>
	/// Animation state read by OnGUI. In* values end with FinishTransitionIn, Out* values end with
	/// FinishTransitionOut, and None keeps the view at the origin. The Beneath values keep the
	/// origin fixed and only wait one duration. The Instant values complete on the next OnGUI pass.
	/// The rest slide by a full screen width or height.
	/// </summary>
	protected enum eTransition
	{
		None,
		InFromBottom,
		InFromLeft,
		InFromRight,
		InInstant,
		OutToBottom,
		OutToLeft,
		OutToRight,
		OutInstant,
		InBeneath,
		OutBeneath
	}

	/// <summary>
	/// Set by the StartTransition methods and reset to None when a transition finishes.
	/// ButtonAlignedTopCentre ignores clicks unless this is None.
	/// </summary>
	protected eTransition transition = eTransition.None;
	/// <summary>
	/// Time.time at which the current transition began; OnGUI measures progress from this value.
	/// </summary>
	protected float transitionStartSeconds = 0;

	/// <summary>
	/// Screen-space offset of the whole view, recomputed at the start of each OnGUI. Drawing
	/// helpers add it to their positions so everything slides together.
	/// </summary>
	protected Vector2 viewOrigin = Vector2.zero;
	/// <summary>
	/// Set by LoadTextures. It stays null if the Scripts object or its GUITextures component is not
	/// found.
	/// </summary>
	protected Texture2D backgroundTexture;
	/// <summary>
	/// While false, the toolbar and symbol buttons still draw but report no click. Transitions
	/// clear it when they start and set it again when they finish.
	/// </summary>
	protected bool userInteractionEnabled = true;

	/// <summary>
	/// Screen size seen at the last relayout check. Both fields start at 0, so the first check
	/// reports a change for any non-empty screen.
	/// </summary>
	private int lastScreenHeight;
	private int lastScreenWidth;

	#region Constructor
	/// <summary>
	/// Loads the background texture while the view is being built. Because LoadTextures is virtual,
	/// an override runs before the subclass constructor body, so the override cannot rely on fields
	/// that body assigns.
	/// </summary>
	public GUIView()
	{
		LoadTextures();
	}
	#endregion

	#region Properties
	/// <summary>
	/// True once the last in-transition has completed. The backing field starts true, so a view
	/// that never transitioned in is treated as already in.
	/// </summary>
	public bool HasFinishedTransitioningIn
	{
		get
		{
			return hasFinishedTransitioningIn;
		}
	}

	public bool hasFinishedTransitioningIn = true;

	/// <summary>
	/// The backing field starts false and only turns true when an out-transition completes, so a
	/// caller polling it after a StartTransitionOut call waits for the slide to end.
	/// </summary>
	public bool HasFinishedTransitioningOut
	{
		get
		{
			return hasFinishedTransitioningOut;
		}
	}

	public bool hasFinishedTransitioningOut = false;

	/// <summary>
	/// Write-only. The virtual setter lets subclasses react to interaction being switched from
	/// outside; the transition methods write the field directly and do not go through this setter.
	/// </summary>
	public virtual bool UserInteractionEnabled
	{
		set
		{
			userInteractionEnabled = value;
		}
	}
	#endregion

	#region Other Methods

	/// <summary>
	/// Writes the field directly, so it does not pass through the virtual UserInteractionEnabled
	/// setter.
	/// </summary>
	public void EnableUserInteraction()
	{
		userInteractionEnabled = true;
	}

	/// <summary>
	/// Each public start method only records which animation to run and then hands over to
	/// StartTransitionIn or StartTransitionOut, which stamp the start time and disable interaction.
	/// </summary>
	public void StartTransitionInBeneath()
	{
		transition = eTransition.InBeneath;
		StartTransitionIn();
	}

	public void StartTransitionInFromBottom()
	{
		transition = eTransition.InFromBottom;
		StartTransitionIn();
	}

	public void StartTransitionInFromLeft()
	{
		transition = eTransition.InFromLeft;
		StartTransitionIn();
	}

	public void StartTransitionInFromRight()
	{
		transition = eTransition.InFromRight;
		StartTransitionIn();
	}

	public void StartTransitionInInstant()
	{
		transition = eTransition.InInstant;
		StartTransitionIn();
		// Moves the recorded start back one full duration after StartTransitionIn stamped it, so
		// the start time already reads as a completed slide. OnGUI's InInstant case finishes on
		// its first pass in any case.
		transitionStartSeconds = Time.time - TransitionDuration;
	}

	public void StartTransitionOutBeneath()
	{
		transition = eTransition.OutBeneath;
		StartTransitionOut();
	}

	public void StartTransitionOutToBottom()
	{
		SafeDebug.Log("GUIView.StartTransitionOutToBottom()");
		transition = eTransition.OutToBottom;
		StartTransitionOut();
	}

	public void StartTransitionOutToLeft()
	{
		transition = eTransition.OutToLeft;
		StartTransitionOut();
	}

	public void StartTransitionOutToRight()
	{
		transition = eTransition.OutToRight;
		StartTransitionOut();
	}

	public void StartTransitionOutInstant()
	{
		transition = eTransition.OutInstant;
		StartTransitionOut();
		// Same rewinding of the start time as in StartTransitionInInstant, for the outgoing
		// direction.
		transitionStartSeconds = Time.time - TransitionDuration;
	}

	/// <summary>
	/// Runs the transition state machine, then checks whether a relayout is needed. Unity calls
	/// OnGUI several times per frame (layout, input and repaint events), so progress is derived
	/// from Time.time rather than counted per call. t is elapsed time divided by
	/// TransitionDuration. Vector2.Lerp clamps t to 0..1, so the origin stops exactly at its end
	/// point. The finish call fires on the first pass after t exceeds 1.
	/// </summary>
	public virtual void OnGUI()
	{
		switch (transition)
		{
			// The origin stays at zero; this case only waits out the duration before finishing the
			// in-transition.
			case eTransition.InBeneath:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.zero;
					if (t > 1)
					{
						FinishTransitionIn();
					}
				}
				break;
			// Slides up from one screen height below. For example, on a 1920-high screen at 0.1 s
			// elapsed, t is 0.5 and the origin y is 960. The shadow sits above the top edge, which
			// leads the motion.
			case eTransition.InFromBottom:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(new Vector2(0.0f, Screen.height), Vector2.zero, t);
					DrawDropShadowAboveTop();
					if (t > 1)
					{
						FinishTransitionIn();
					}
				}
				break;
			// Slides in from one screen width to the left. The right edge leads, so the shadow is
			// drawn there.
			case eTransition.InFromLeft:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(new Vector2(-Screen.width, 0.0f), Vector2.zero, t);
					DrawDropShadowOnRight();
					if (t > 1)
					{
						FinishTransitionIn();
					}
				}
				break;
			// Mirror of InFromLeft: the view starts one screen width to the right and the shadow
			// is on its leading left edge.
			case eTransition.InFromRight:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(new Vector2(Screen.width, 0.0f), Vector2.zero, t);
					DrawDropShadowOnLeft();
					if (t > 1)
					{
						FinishTransitionIn();
					}
				}
				break;
			// Completes on the first OnGUI pass after the start call, with no wait and no shadow.
			case eTransition.InInstant:
				{
					viewOrigin = Vector2.zero;
					FinishTransitionIn();
				}
				break;
			// Like InBeneath but ends with FinishTransitionOut: the origin stays fixed while the
			// duration elapses.
			case eTransition.OutBeneath:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.zero;
					if (t > 1)
					{
						FinishTransitionOut();
					}
				}
				break;
			// Reverse of InFromBottom: the view moves down from the origin by a full screen
			// height, so it is fully off screen once t passes 1.
			case eTransition.OutToBottom:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(Vector2.zero, new Vector2(0.0f, Screen.height), t);
					DrawDropShadowAboveTop();
					if (t > 1)
					{
						FinishTransitionOut();
					}
				}
				break;
			// Moves left off screen; the shadow stays on the right edge, the side still facing the
			// visible area.
			case eTransition.OutToLeft:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(Vector2.zero, new Vector2(-Screen.width, 0.0f), t);
					DrawDropShadowOnRight();
					if (t > 1)
					{
						FinishTransitionOut();
					}
				}
				break;
			// Moves right off screen, with the shadow on the left edge that still faces the
			// visible area.
			case eTransition.OutToRight:
				{
					// t will be 0..TransitionDuration at this stage
					float t = ((Time.time - transitionStartSeconds) / TransitionDuration);
					viewOrigin = Vector2.Lerp(Vector2.zero, new Vector2(Screen.width, 0.0f), t);
					DrawDropShadowOnLeft();
					if (t > 1)
					{
						FinishTransitionOut();
					}
				}
				break;
			case eTransition.OutInstant:
				{
					viewOrigin = Vector2.zero;
					FinishTransitionOut();
				}
				break;
			// No transition is running, so the view is pinned at the origin.
			default:
				viewOrigin = Vector2.zero;
				break;
		}
		// Checked on every OnGUI pass, but DetermineGUILayout runs only when the screen size
		// differs from the last check, so layout work happens once per resize.
		DetermineGUILayoutIfNeeded();
	}

	public virtual void Update()
	{

	}

	public virtual void LateUpdate()
	{

	}

	protected void DetermineGUILayoutIfNeeded()
	{
		if (GUIRelayoutIsNeeded())
		{
			DetermineGUILayout();
		}
	}

	/// <summary>
	/// Override to compute cached positions and sizes; the base does nothing. It is reached from
	/// OnGUI, where GUI.skin and style measurement are available.
	/// </summary>
	protected virtual void DetermineGUILayout()
	{
	}

	/// <summary>
	/// Has a side effect: on a change it stores the new size, so it returns true once per change
	/// and a second call in the same pass returns false. An override that adds conditions needs to
	/// keep this update, or layout will rerun on every pass.
	/// </summary>
	protected virtual bool GUIRelayoutIsNeeded()
	{
		if ((Screen.height != lastScreenHeight) || (Screen.width != lastScreenWidth))
		{
			lastScreenHeight = Screen.height;
			lastScreenWidth = Screen.width;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the GameObject named Scripts and asks its GUITextures component for the background
	/// matching GUISpec.Current.Scale. If either lookup fails, backgroundTexture is left as it was.
	/// </summary>
	protected virtual void LoadTextures()
	{
		GameObject scriptsObject = GameObject.Find("Scripts");
		if (scriptsObject != null)
		{
			GUITextures guiTextures = scriptsObject.GetComponent<GUITextures>();
			if (guiTextures != null)
			{
				backgroundTexture = guiTextures.BackgroundForScale(GUISpec.Current.Scale);
			}
		}
	}

	/// <summary>
	/// Shared start for every in-transition: it clears the finished flag, records the start time,
	/// blocks clicks until the finish, then calls the subclass hook. The caller must set the
	/// transition field first, because OnGUI reads it on the next pass.
	/// </summary>
	private void StartTransitionIn()
	{
		hasFinishedTransitioningIn = false;
		transitionStartSeconds = Time.time;
		userInteractionEnabled = false;
		OnStartedTransitionIn();
	}

	/// <summary>
	/// Called from OnGUI when the in-transition ends. The state is reset before the hook runs, so
	/// the hook sees interaction enabled and may start another transition.
	/// </summary>
	private void FinishTransitionIn()
	{
		SafeDebug.Log("GUIView.FinishTransitionIn()");
		hasFinishedTransitioningIn = true;
		userInteractionEnabled = true;
		transition = eTransition.None;
		OnFinishedTransitionIn();
	}

	protected virtual void OnStartedTransitionIn()
	{

	}

	protected virtual void OnFinishedTransitionIn()
	{

	}

	/// <summary>
	/// Shared start for every out-transition. It does not touch hasFinishedTransitioningIn, so that
	/// flag keeps its earlier value during and after the slide out.
	/// </summary>
	private void StartTransitionOut()
	{
		SafeDebug.Log("GUIView.StartTransitionOut()");
		hasFinishedTransitioningOut = false;
		transitionStartSeconds = Time.time;
		userInteractionEnabled = false;
		OnStartedTransitionOut();
	}

	/// <summary>
	/// Called from OnGUI when the out-transition ends. Like FinishTransitionIn, it resets the state
	/// before running the hook.
	/// </summary>
	private void FinishTransitionOut()
	{
		SafeDebug.Log("GUIView.FinishTransitionOut()");
		hasFinishedTransitioningOut = true;
		userInteractionEnabled = true;
		transition = eTransition.None;
		OnFinishedTransitionOut();
	}

	protected virtual void OnStartedTransitionOut()
	{

	}

	protected virtual void OnFinishedTransitionOut()
	{

	}

	/// <summary>
	/// Draws two things at the bottom-right corner: a half-size transparent button centred in a
	/// toolbar-sized cell, which opens an external page through Application.OpenURL, and the logo
	/// box centred in a cell of the same size. Example: with ToolbarButtonSize 80 and horizontal
	/// margin 10, the button width is 40 and topLeftX is Screen.width - 90 + 20. The button
	/// position does not include viewOrigin, while the logo box position does.
	/// </summary>
	protected void BoxLogo()
	{
		// Offsets that centre the signature image in a cell of button size plus a margin on each
		// side: (cell size - signature size) / 2.
		float toolbarVerticalMarginOffset = (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin - GUISpec.Current.SignatureSize.x) * 0.5f;
		float toolbarHorizontalMarginOffset = (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonVerticalMargin - GUISpec.Current.SignatureSize.y) * 0.5f;

		float y = viewOrigin.y + Screen.height - toolbarHorizontalMarginOffset - GUISpec.Current.SignatureSize.y;
		float x = viewOrigin.x + Screen.width - toolbarVerticalMarginOffset - GUISpec.Current.SignatureSize.x;

		float width = GUISpec.Current.ToolbarButtonSize * 0.5f;
		float topLeftX = Screen.width - GUISpec.Current.ToolbarButtonSize - GUISpec.Current.ToolbarButtonHorizontalMargin + (GUISpec.Current.ToolbarButtonSize - width) * 0.5f;
		float topLeftY = Screen.height - GUISpec.Current.ToolbarButtonSize - GUISpec.Current.ToolbarButtonVerticalMargin + (GUISpec.Current.ToolbarButtonSize - width) * 0.5f;

		if (GUI.Button(new Rect(topLeftX, topLeftY, width, width), string.Empty, ButtonSymbolTransparentToolbarStyleName))
		{
			Application.OpenURL("https://social.example/boardgame-page");
		}
		GUI.Box(new Rect(x, y, GUISpec.Current.SignatureSize.x, GUISpec.Current.SignatureSize.y), string.Empty, BoxLogoStyleName);
	}

	/// <summary>
	/// Background strip for a left-hand column of toolbar buttons. Its height is one cell (button
	/// plus two horizontal margins) per button, so 3 buttons of 80 with margins of 10 give 300.
	/// </summary>
	protected void BoxToolbarLeftBackground(int buttons)
	{
		float x = viewOrigin.x;
		float y = viewOrigin.y;
		float width = GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin;
		float height = buttons * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin);
		GUI.Box(new Rect(x, y, width, height), string.Empty, BoxToolbarLeftStyleName);
	}

	/// <summary>
	/// Right-hand counterpart of BoxToolbarLeftBackground, placed so its right side meets the right
	/// screen edge.
	/// </summary>
	protected void BoxToolbarRightBackground(int buttons)
	{
		float y = viewOrigin.y;
		float width = GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin;
		float x = viewOrigin.x + Screen.width - width;
		float height = buttons * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin);
		GUI.Box(new Rect(x, y, width, height), string.Empty, BoxToolbarRightStyleName);
	}

	/// <summary>
	/// Centres a button on horizontalCentre, one button margin below top. Its width is the measured
	/// text width enlarged by the safety factor and rounded up to an even number, so half the width
	/// is a whole pixel: 45 → 49.5 → 24.75 → 25 → 50. A click counts only when no transition is
	/// running.
	/// </summary>
	protected bool ButtonAlignedTopCentre(float top, float horizontalCentre, string text, GUIStyle style)
	{
		float y = top + GUISpec.Current.ButtonVerticalMargin;
		Vector2 textDimensions = style.CalcSize(new GUIContent(text));
		float width = Mathf.Ceil(textDimensions.x * DimensionFactorOfSafety * 0.5f) * 2.0f;
		float x = horizontalCentre - width * 0.5f;
		return GUI.Button(new Rect(viewOrigin.x + x, viewOrigin.y + y, width, GUISpec.Current.ButtonHeight), text, style) && (transition == eTransition.None);
	}

	/// <summary>
	/// Sizes the button to its measured content plus 10% on both axes. Unlike the toolbar helpers,
	/// it reports clicks even while interaction is disabled.
	/// </summary>
	protected bool ButtonAlignedTopLeftFitted(Vector2 topLeft, string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		size *= DimensionFactorOfSafety;
		return GUI.Button(new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, size.x, size.y), content, style);
	}

	/// <summary>
	/// Detects the Escape key being released, which Unity also reports for Android's back button.
	/// Returns false while user interaction is disabled, for example during a transition.
	/// </summary>
	protected bool ButtonAndroidBack()
	{
		bool result = false;
		result = Input.GetKeyUp(KeyCode.Escape);
		return result && userInteractionEnabled;
	}

	/// <summary>
	/// Stacks symbol buttons down the left edge. Index 0 sits one vertical margin from the top, and
	/// each further index moves down by button size plus two vertical margins. The clickable area
	/// is an empty transparent-styled button; the symbol is drawn after it as a separate label,
	/// centred horizontally in the cell, so the symbol paints over the button.
	/// </summary>
	protected bool ButtonMainToolbarLeftSymbolFromTop(string symbol, int index)
	{
		GUIContent content = new GUIContent("<color=" + HelmetColourDark90Red + ">" + symbol + "</color>");
		GUIStyle style = GUI.skin.customStyles[ButtonFontAwesomeStyleIndex];
		float areaLeft = viewOrigin.x + GUISpec.Current.ToolbarButtonHorizontalMargin;
		float areaTop = viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin + index * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonVerticalMargin);
		Rect buttonArea = new Rect(areaLeft, areaTop, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		Vector2 size = style.CalcSize(content);
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float left = areaLeft + leftMargin;
		Rect labelArea = new Rect(left, areaTop, size.x, GUISpec.Current.ToolbarButtonSize);
		// GUI.Button is the left operand of &&, so the button is always drawn and processed. With
		// the operands swapped, the button would not be drawn at all while interaction is
		// disabled.
		bool result = GUI.Button(buttonArea, string.Empty, ButtonSymbolTransparentToolbarStyleName) && userInteractionEnabled;
		GUI.Label(labelArea, content, style);
		return result;
	}

	/// <summary>
	/// Same layout as the left column, measured in from the right screen edge.
	/// </summary>
	protected bool ButtonMainToolbarRightSymbolFromTop(string symbol, int index)
	{
		GUIContent content = new GUIContent("<color=" + HelmetColourDark90Red + ">" + symbol + "</color>");
		GUIStyle style = GUI.skin.customStyles[ButtonFontAwesomeStyleIndex];
		float areaLeft = viewOrigin.x + Screen.width - GUISpec.Current.ToolbarButtonHorizontalMargin - GUISpec.Current.ToolbarButtonSize;
		float areaTop = viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin + index * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonVerticalMargin);
		Rect buttonArea = new Rect(areaLeft, areaTop, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		Vector2 size = style.CalcSize(content);
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float left = areaLeft + leftMargin;
		Rect labelArea = new Rect(left, areaTop, size.x, GUISpec.Current.ToolbarButtonSize);
		bool result = GUI.Button(buttonArea, string.Empty, ButtonSymbolTransparentToolbarStyleName) && userInteractionEnabled;
		GUI.Label(labelArea, content, style);
		return result;
	}

	/// <summary>
	/// Draws a full-row button that leads to another view. It consists of an empty page-label
	/// button from topLeft to the right margin, the message on the left at labelSize, and a
	/// right-pointing symbol centred in a toolbar-sized square at the row's right end and centred
	/// vertically on the row. labelSize is meant to come from ButtonNextViewRHSSize called with the
	/// same left and fullWidthAvailable.
	/// </summary>
	protected bool ButtonNextViewRHS(Vector2 topLeft, string message, Vector2 labelSize, float fullWidthAvailable)
	{
		Vector2 areaTopLeft = viewOrigin + topLeft;
		float areaWidth = fullWidthAvailable - topLeft.x - GUISpec.Current.ToolbarButtonHorizontalMargin;
		Rect buttonArea = new Rect(areaTopLeft.x, areaTopLeft.y, areaWidth, labelSize.y);
		bool result = GUI.Button(buttonArea, string.Empty, ButtonPageLabelStyleName);
		GUI.Label(new Rect(areaTopLeft.x, areaTopLeft.y, labelSize.x, labelSize.y), "<color=" + PageTextColour + ">" + message + "</color>", LabelLeftAlignedStyleName);
		// Top of a button-sized square centred on the row; for a row 120 high and a button size of
		// 80, it sits 20 below the row top.
		float labelTopAdjustment = areaTopLeft.y + (labelSize.y - GUISpec.Current.ToolbarButtonSize) * 0.5f;
		float labelLeftAdjustment = viewOrigin.x + fullWidthAvailable - GUISpec.Current.ToolbarButtonHorizontalMargin - GUISpec.Current.ToolbarButtonSize;
		GUIStyle style = GUI.skin.customStyles[LabelPageButtonSymbolStyleIndex];
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + CharacterSymbolRight + "</color>");
		Vector2 size = style.CalcSize(content);
		float topAdjustment = labelTopAdjustment + (GUISpec.Current.ToolbarButtonSize - size.y) * 0.5f;
		float leftAdjustment = labelLeftAdjustment + (GUISpec.Current.ToolbarButtonSize - size.x) * 0.5f;
		Rect labelArea = new Rect(leftAdjustment, topAdjustment, size.x, size.y);
		GUI.Label(labelArea, content, style);
		return result;
	}

	/// <summary>
	/// Measures a ButtonNextViewRHS row. The text width leaves room for the symbol square and two
	/// horizontal margins, and the height is the larger of the wrapped text height and one toolbar
	/// cell. Example: full width 1000, left 40, button size 80 and margin 10 give a width of 860.
	/// </summary>
	protected Vector2 ButtonNextViewRHSSize(float left, string message, float fullWidthAvailable)
	{
		float width = fullWidthAvailable - left - GUISpec.Current.ToolbarButtonSize - 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin;
		float dynamicHeight = GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonVerticalMargin;
		GUIStyle style = GUI.skin.customStyles[LabelLeftAlignedStyleIndex];
		float calcHeight = style.CalcHeight(new GUIContent(message), width);
		return new Vector2(width, Mathf.Max(calcHeight, dynamicHeight));
	}

	/// <summary>
	/// Draws a button at a row's top-left, moved in by the button margins, using the caller's size
	/// and content. It has no interaction gating.
	/// </summary>
	protected bool ButtonPageAlignedTopLeftWithMargin(Vector2 topLeftOfRow, GUIContent content, Vector2 size)
	{
		Vector2 alignment = new Vector2(topLeftOfRow.x + GUISpec.Current.ButtonHorizontalMargin, topLeftOfRow.y + GUISpec.Current.ButtonVerticalMargin);
		GUIStyle style = GUI.skin.customStyles[ButtonPageTextStyleIndex];
		Rect area = new Rect(viewOrigin.x + alignment.x, viewOrigin.y + alignment.y, size.x, size.y);
		return GUI.Button(area, content, style);
	}

	/// <summary>
	/// Sizes the button to its text, with a height of at least ButtonHeight, and reports where the
	/// next element goes. topOfNextRowBelow is below the button plus a vertical margin and includes
	/// viewOrigin.y. nextLeft is right of the button plus a horizontal margin and does not include
	/// viewOrigin.x.
	/// </summary>
	protected bool ButtonPageAlignedTopLeftFittedWithMargin(Vector2 topLeftOfRow, string text, out float topOfNextRowBelow, out float nextLeft)
	{
		Vector2 alignment = new Vector2(topLeftOfRow.x + GUISpec.Current.ButtonHorizontalMargin, topLeftOfRow.y + GUISpec.Current.ButtonVerticalMargin);
		GUIStyle style = GUI.skin.customStyles[ButtonPageTextStyleIndex];
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + text + "</color>");
		Vector2 size = style.CalcSize(content);
		size.y = Mathf.Max(size.y, GUISpec.Current.ButtonHeight);
		Rect area = new Rect(viewOrigin.x + alignment.x, viewOrigin.y + alignment.y, size.x, size.y);
		topOfNextRowBelow = viewOrigin.y + alignment.y + size.y + GUISpec.Current.ButtonVerticalMargin;
		nextLeft = alignment.x + size.x + GUISpec.Current.ButtonHorizontalMargin;
		return GUI.Button(area, content, style);
	}

	/// <summary>
	/// Uses the same style and minimum height as the fitted page buttons, so callers can get the
	/// size before drawing, for example for ButtonPageAlignedTopLeftFittedWithMarginWithSize.
	/// </summary>
	protected Vector2 ButtonPageFittedWithMarginSize(string text)
	{
		GUIStyle style = GUI.skin.customStyles[ButtonPageTextStyleIndex];
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		size.y = Mathf.Max(size.y, GUISpec.Current.ButtonHeight);
		return size;
	}

	/// <summary>
	/// Draws with a precomputed size and returns the next left position, which does not include
	/// viewOrigin.x.
	/// </summary>
	protected bool ButtonPageAlignedTopLeftFittedWithMarginWithSize(Vector2 topLeftForAlignment, string text, Vector2 size, out float nextLeft)
	{
		Vector2 alignment = new Vector2(topLeftForAlignment.x + GUISpec.Current.ButtonHorizontalMargin, topLeftForAlignment.y + GUISpec.Current.ButtonVerticalMargin);
		GUIStyle style = GUI.skin.customStyles[ButtonPageTextStyleIndex];
		Rect area = new Rect(viewOrigin.x + alignment.x, viewOrigin.y + alignment.y, size.x, size.y);
		nextLeft = alignment.x + size.x + GUISpec.Current.ButtonHorizontalMargin;
		return GUI.Button(area, "<color=" + PageTextColour + ">" + text + "</color>", style);
	}

	/// <summary>
	/// Centres a fitted page button on centre. topOfNextRowBelow is half the button height below
	/// the centre plus a vertical margin, and includes viewOrigin.y.
	/// </summary>
	protected bool ButtonPageCentredFitted(Vector2 centre, string text, out float topOfNextRowBelow)
	{
		GUIStyle style = GUI.skin.customStyles[ButtonPageTextStyleIndex];
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + text + "</color>");
		Vector2 size = style.CalcSize(content);
		size.y = Mathf.Max(size.y, GUISpec.Current.ButtonHeight);
		Rect area = new Rect(viewOrigin.x + centre.x - size.x * 0.5f, viewOrigin.y + centre.y - size.y * 0.5f, size.x, size.y);
		topOfNextRowBelow = viewOrigin.y + centre.y + size.y * 0.5f + GUISpec.Current.ButtonVerticalMargin;
		return GUI.Button(area, content, style);
	}

	/// <summary>
	/// Square page button of toolbar-button size, moved in by the toolbar margins.
	/// LabelSymbolForPageButton applies the same offsets, so the symbol lands centred in the
	/// square.
	/// </summary>
	protected bool ButtonPageSymbol(Vector2 topLeftForAlignment, string text)
	{
		float top = viewOrigin.y + topLeftForAlignment.y + GUISpec.Current.ToolbarButtonVerticalMargin;
		float left = viewOrigin.x + topLeftForAlignment.x + GUISpec.Current.ToolbarButtonHorizontalMargin;
		Rect area = new Rect(left, top, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		GUIStyle style = GUI.skin.customStyles[ButtonPageLabelStyleIndex];
		bool result = GUI.Button(area, string.Empty, style);
		LabelSymbolForPageButton(topLeftForAlignment, text);
		return result;
	}

	/// <summary>
	/// Centres a button of the given size on centre; it has no interaction gating.
	/// </summary>
	protected bool ButtonCentredWithSize(Vector2 centre, Vector2 size, string text, GUIStyle style)
	{
		Rect area = new Rect(viewOrigin.x + centre.x - size.x * 0.5f, viewOrigin.y + centre.y - size.y * 0.5f, size.x, size.y);
		return GUI.Button(area, text, style);
	}

	/// <summary>
	/// Places the nth button from the left. Each slot is button size plus two horizontal margins,
	/// so with size 80 and margin 10, button 2 starts at 2 × 100 + 10 = 210. The empty button takes
	/// the clicks and the coloured symbol label is drawn over it, centred horizontally.
	/// </summary>
	protected bool ButtonAnyToolbarSymbolFromLeft(int buttonFromLeft, string text, GUIStyle style)
	{
		float left = viewOrigin.x + buttonFromLeft * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin) + GUISpec.Current.ToolbarButtonHorizontalMargin;
		float top = viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin;
		Rect area = new Rect(left, top, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		GUIContent content = new GUIContent("<color=" + ToolbarItemColour + ">" + text + "</color>");
		Vector2 size = style.CalcSize(content);
		size.y = GUISpec.Current.ButtonHeight;
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float labelLeft = left + leftMargin;
		Rect labelArea = new Rect(labelLeft, top, size.x, GUISpec.Current.ToolbarButtonSize);
		bool result = GUI.Button(area, string.Empty, style) && userInteractionEnabled;
		GUI.Label(labelArea, content, style);
		return result;
	}

	/// <summary>
	/// Takes its slot from PositionButtonToolbarFromRight, then overlays the symbol the same way as
	/// the left-hand version.
	/// </summary>
	protected bool ButtonAnyToolbarSymbolFromRight(int buttonFromRight, string text, GUIStyle style)
	{
		Rect buttonArea = PositionButtonToolbarFromRight(buttonFromRight);
		GUIContent content = new GUIContent("<color=" + ToolbarItemColour + ">" + text + "</color>");
		Vector2 size = style.CalcSize(content);
		size.y = GUISpec.Current.ButtonHeight;
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float labelLeft = buttonArea.x + leftMargin;
		Rect labelArea = new Rect(labelLeft, buttonArea.y, size.x, GUISpec.Current.ToolbarButtonSize);
		bool result = GUI.Button(buttonArea, string.Empty, style) && userInteractionEnabled;
		GUI.Label(labelArea, content, style);
		return result;
	}

	/// <summary>
	/// Back-arrow symbol in the leftmost toolbar slot.
	/// </summary>
	protected bool ButtonToolbarBack()
	{
		return ButtonToolbarSymbolFromLeft(0, CharacterSymbolBack);
	}

	/// <summary>
	/// Empty button in a left toolbar slot whose whole look comes from the named style.
	/// </summary>
	protected bool ButtonToolbarFromLeft(int buttonFromLeft, string foregroundStyle)
	{
		float top = viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin;
		float left = viewOrigin.x + buttonFromLeft * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin) + GUISpec.Current.ToolbarButtonHorizontalMargin;
		Rect area = new Rect(left, top, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		return GUI.Button(area, string.Empty, foregroundStyle) && userInteractionEnabled;
	}

	protected bool ButtonToolbarFromRight(int buttonFromRight, string foregroundStyle)
	{
		return GUI.Button(PositionButtonToolbarFromRight(buttonFromRight), string.Empty, foregroundStyle) && userInteractionEnabled;
	}

	/// <summary>
	/// Symbol button at an arbitrary topLeft moved in by the toolbar margins. Unlike the slot-based
	/// helpers, its position does not include viewOrigin.
	/// </summary>
	protected bool ButtonToolbarSymbol(Vector2 topLeft, string symbol)
	{
		Rect buttonArea = new Rect(topLeft.x + GUISpec.Current.ToolbarButtonHorizontalMargin, topLeft.y + GUISpec.Current.ToolbarButtonVerticalMargin, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
		GUIContent content = new GUIContent("<color=" + ToolbarItemColour + ">" + symbol + "</color>");
		GUIStyle style = GUI.skin.customStyles[ButtonFontAwesomeStyleIndex];
		Vector2 size = style.CalcSize(content);
		size.y = buttonArea.height;
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float labelLeft = buttonArea.x + leftMargin;
		Rect labelArea = new Rect(labelLeft, buttonArea.y, size.x, buttonArea.height);
		bool result = GUI.Button(buttonArea, string.Empty, style) && userInteractionEnabled;
		GUI.Label(labelArea, content, style);
		return result;
	}

	// =================
	// Button Left
	// =================

	protected bool ButtonToolbarSymbolFromLeft(int buttonFromLeft, string text)
	{
		// Uses the opaque symbol style; the transparent variants below differ only in the style
		// they pass.
		GUIStyle style = GUI.skin.customStyles[ButtonFontAwesomeStyleIndex];
		return ButtonAnyToolbarSymbolFromLeft(buttonFromLeft, text, style);
	}

	// =================
	// Button Right
	// =================

	protected bool ButtonToolbarSymbolFromRight(int buttonFromRight, string text)
	{
		GUIStyle style = GUI.skin.customStyles[ButtonFontAwesomeStyleIndex];
		return ButtonAnyToolbarSymbolFromRight(buttonFromRight, text, style);
	}

	/// <summary>
	/// Right-aligns a text button in the top toolbar, one button margin from the right edge, with
	/// its width fitted to the coloured text.
	/// </summary>
	protected bool ButtonToolbarText(string text)
	{
		GUIContent content = new GUIContent("<color=" + ToolbarItemColour + ">" + text + "</color>");
		GUIStyle style = GUI.skin.customStyles[ButtonToolbarTextStyleIndex];
		Vector2 size = style.CalcSize(content);
		float left = viewOrigin.x + Screen.width - GUISpec.Current.ButtonHorizontalMargin - size.x;
		float top = viewOrigin.y + GUISpec.Current.ButtonVerticalMargin;
		Rect labelArea = new Rect(left, top, size.x, GUISpec.Current.ButtonHeight);
		bool result = GUI.Button(labelArea, content, style) && userInteractionEnabled;
		return result;
	}

	protected bool ButtonTransparentToolbarSymbolFromLeft(int buttonFromLeft, string text)
	{
		// Difference: Colour of button, including taps
		GUIStyle style = GUI.skin.customStyles[ButtonSymbolTransparentToolbarStyleIndex];
		return ButtonAnyToolbarSymbolFromLeft(buttonFromLeft, text, style);
	}

	protected bool ButtonTransparentToolbarSymbolFromRight(int buttonFromRight, string text)
	{
		// Difference: Colour of button, including taps
		GUIStyle style = GUI.skin.customStyles[ButtonSymbolTransparentToolbarStyleIndex];
		return ButtonAnyToolbarSymbolFromRight(buttonFromRight, text, style);
	}

	// =================
	// Other
	// =================

	protected void DrawBackground()
	{
		// Width and height depend on the sign of the origin. When the view is offset right (x >
		// 0), the width is trimmed to what remains on screen; otherwise the full screen width is
		// used. For y, the full height is used when the view is pushed down.
		float width = (viewOrigin.x < 0.0f) ? Screen.width : (Screen.width - viewOrigin.x);
		float height = (viewOrigin.y > 0.0f) ? Screen.height : (Screen.height - viewOrigin.y);
		// Texture coordinates are the rect size divided by the texture size, so the texture is
		// drawn at one texel per screen pixel. For example, a 1080-wide rect with a 256-wide
		// texture gives 4.21875, which repeats or clamps according to the texture's wrap mode.
		GUI.DrawTextureWithTexCoords(new Rect(viewOrigin.x, viewOrigin.y, width, height), backgroundTexture, new Rect(0.0f, 0.0f, width / backgroundTexture.width, height / backgroundTexture.height));
	}

	/// <summary>
	/// Shadow strip, ViewDropShadowLength tall, drawn just above the view's top edge and outside
	/// the view itself.
	/// </summary>
	protected void DrawDropShadowAboveTop()
	{
		GUI.Box(new Rect(viewOrigin.x, viewOrigin.y - GUISpec.Current.ViewDropShadowLength, Screen.width, GUISpec.Current.ViewDropShadowLength), string.Empty, "boxtopshadow");
	}

	/// <summary>
	/// Shadow strip placed just left of the view's left edge.
	/// </summary>
	protected void DrawDropShadowOnLeft()
	{
		GUI.Box(new Rect(viewOrigin.x - GUISpec.Current.ViewDropShadowLength, viewOrigin.y, GUISpec.Current.ViewDropShadowLength, Screen.height), string.Empty, "boxleftshadow");
	}

	/// <summary>
	/// Shadow strip placed just past the view's right edge, one screen width from the origin.
	/// </summary>
	protected void DrawDropShadowOnRight()
	{
		GUI.Box(new Rect(viewOrigin.x + Screen.width, viewOrigin.y, GUISpec.Current.ViewDropShadowLength, Screen.height), string.Empty, "boxrightshadow");
	}

	/// <summary>
	/// Common frame: background, toolbar strip, then title. This order lets each layer paint over
	/// the one before it.
	/// </summary>
	protected void DrawViewWithTopToolbar(string title)
	{
		DrawBackground();
		DrawToolbarBackground();
		DrawToolbarTitle(title, false);
	}

	protected void DrawTitledBackground()
	{
		DrawBackground();
		DrawToolbarBackground();
		DrawToolbarTitle("3D Virtual Tabletop", false);
	}

	protected void DrawToolbarBackground()
	{
		GUI.Box(new Rect(viewOrigin.x, viewOrigin.y, Screen.width, GUISpec.Current.ToolbarHeight), string.Empty, "boxtoolbar");
	}

	/// <summary>
	/// When withOutline is set, the dark outline copies are drawn first, so the coloured title
	/// paints on top of them.
	/// </summary>
	protected void DrawToolbarTitle(string title, bool withOutline = false)
	{
		Rect foregroundPosition = new Rect(viewOrigin.x, viewOrigin.y, Screen.width, GUISpec.Current.ToolbarHeight);
		if (withOutline)
		{
			LabelBackground(title, foregroundPosition, "labeltoolbartitle");
		}
		GUI.Label(foregroundPosition, "<color=" + ToolbarItemColour + ">" + title + "</color>", "labeltoolbartitle");
	}

	/// <summary>
	/// Static, hand-rolled button that returns true on a mouse release inside its bounds, unless
	/// another control currently holds the mouse. Its control ID is seeded from the hash of the
	/// bounds, so the rect must stay the same across the layout, input and repaint events of one
	/// click.
	/// </summary>
	public static bool GoodButton(Rect bounds, string caption, GUIStyle btnStyle)
	{
		int button_id = GUIUtility.GetControlID(bounds.GetHashCode(), FocusType.Passive);

		// Hot means the pointer is inside the bounds; active means this control owns the mouse.
		bool isHot = bounds.Contains(Event.current.mousePosition);
		bool isActive = (GUIUtility.hotControl == button_id);

		// If there is a control on top of us grabbing input, we cannot be hot.
		if (GUIUtility.hotControl != 0 && !isActive)
			isHot = false;

		// Drawing happens only on Repaint; other event types only handle input.
		if (Event.current.type == EventType.Repaint)
		{
			btnStyle.Draw(bounds, new GUIContent(caption), isHot, isActive, false, false);
		}

		// GetTypeForControl lets this control see a MouseUp even outside its bounds while it holds
		// hotControl.
		switch (Event.current.GetTypeForControl(button_id))
		{
			// Check for mouse clicks on us.
			case EventType.MouseDown:
				// A press inside the bounds takes hotControl so the release can be matched to this
				// control.
				if (isHot)
					GUIUtility.hotControl = button_id;
				break;

			case EventType.MouseUp:
				// Giving hotControl back on release lets other controls take input again; the
				// click counts only if the pointer is still inside.
				if (GUIUtility.hotControl == button_id)
					GUIUtility.hotControl = 0;

				if (isHot && bounds.Contains(Event.current.mousePosition))
					return true;
				break;
		}

		return false;
	}

	/// <summary>
	/// Anchors the label at its bottom centre: the rect is raised by its own height so its bottom
	/// edge sits on bottomCentre.y.
	/// </summary>
	protected void LabelAlignedBottomCentreFitted(Vector2 bottomCentre, string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		size *= DimensionFactorOfSafety;
		GUI.Label(new Rect(viewOrigin.x + bottomCentre.x - size.x * 0.5f, viewOrigin.y + bottomCentre.y - size.y, size.x, size.y), content, style);
	}

	/// <summary>
	/// Places a label whose right edge is at right and whose bottom is one button margin above
	/// bottom, with ButtonHeight as its height. Its position does not include viewOrigin.
	/// </summary>
	protected void LabelAlignedBottomRight(float bottom, float right, string text, GUIStyle style)
	{
		Vector2 bounds = style.CalcSize(new GUIContent(text));
		float top = bottom - GUISpec.Current.ButtonVerticalMargin - GUISpec.Current.ButtonHeight;
		float left = right - bounds.x * DimensionFactorOfSafety;
		Rect textRect = new Rect(left, top, bounds.x * DimensionFactorOfSafety, GUISpec.Current.ButtonHeight);
		GUI.Label(textRect, text, style);
	}

	/// <summary>
	/// Anchors the label at its top centre with its measured size enlarged by 10%.
	/// </summary>
	protected void LabelAlignedTopCentreFitted(Vector2 topCentre, string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		size *= DimensionFactorOfSafety;
		GUI.Label(new Rect(viewOrigin.x + topCentre.x - size.x * 0.5f, viewOrigin.y + topCentre.y, size.x, size.y), content, style);
	}

	/// <summary>
	/// Always uses the centred word-wrapped style with the caller-supplied size; no style is passed
	/// in.
	/// </summary>
	protected void LabelAlignedTopCentre(Vector2 topCentre, GUIContent content, Vector2 size)
	{
		GUIStyle style = GUI.skin.customStyles[LabelCentredWordWrappedStyleIndex]; // labelcentredwordwrapped
		float left = topCentre.x - size.x * 0.5f;
		GUI.Label(new Rect(viewOrigin.x + left, viewOrigin.y + topCentre.y, size.x, size.y), content, style);
	}

	/// <summary>
	/// Measures the wrapped height at the given width, then enlarges both width and height by the
	/// safety factor. The next row starts below the label plus the label margin, and includes
	/// viewOrigin.y.
	/// </summary>
	protected void LabelAlignedTopCentreWordWrapped(Vector2 topCentre, float width, string text, out float topOfNextRowBelow)
	{
		GUIStyle style = GUI.skin.customStyles[LabelCentredWordWrappedStyleIndex];
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + text + "</color>");
		float height = style.CalcHeight(content, width);
		width *= DimensionFactorOfSafety;
		height *= DimensionFactorOfSafety;
		float top = viewOrigin.y + topCentre.y;
		GUI.Label(new Rect(viewOrigin.x + topCentre.x - width * 0.5f, top, width, height), content, style);
		topOfNextRowBelow = top + height + GUISpec.Current.LabelVerticalMargin;
	}

	/// <summary>
	/// The width runs from topLeft.x to the right label margin of the screen, and the height is the
	/// wrapped height at that width plus 10%. topOfNextRowBelow adds no margin.
	/// </summary>
	protected void LabelAlignedTopLeftFitted(Vector2 topLeft, string text, GUIStyle style, out float topOfNextRowBelow)
	{
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + text + "</color>");
		float width = Screen.width - GUISpec.Current.LabelHorizontalMargin - topLeft.x; // Will do for now
		float height = style.CalcHeight(content, width);
		height *= DimensionFactorOfSafety;
		Vector2 size = new Vector2(width, height);
		GUI.Label(new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, size.x, size.y), content, style);
		topOfNextRowBelow = viewOrigin.y + topLeft.y + size.y;
	}

	/// <summary>
	/// Measures a plain string by wrapping it in GUIContent and passing it to the overload below.
	/// </summary>
	protected Vector2 LabelAlignedTopLeftFittedSize(float left, string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		return LabelAlignedTopLeftFittedSize(left, content, style);
	}

	/// <summary>
	/// The available width runs from left to the screen's right edge minus the skin's vertical
	/// scrollbar width, which keeps room for a scrollbar beside the content.
	/// </summary>
	protected Vector2 LabelAlignedTopLeftFittedSize(float left, GUIContent content, GUIStyle style)
	{
		float width = Screen.width - left - GUI.skin.verticalScrollbar.fixedWidth; // Will do for now
		return LabelSize(content, style, width);
	}

	protected void LabelAlignedTopLeftFittedWithSize(Vector2 topLeft, string text, GUIStyle style, Vector2 size)
	{
		GUI.Label(new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, size.x, size.y), "<color=" + PageTextColour + ">" + text + "</color>", style);
	}

	protected void LabelAlignedTopLeftWithSize(Vector2 topLeft, GUIContent content, GUIStyle style, Vector2 size)
	{
		GUI.Label(new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, size.x, size.y), content, style);
	}

	/// <summary>
	/// Anchors the label at its top-right: the rect extends left from topRight.x by the fitted
	/// width.
	/// </summary>
	protected void LabelAlignedTopRightFitted(Vector2 topRight, string text, GUIStyle style, out float topOfNextRowBelow)
	{
		Vector2 size = LabelSize(text, style);
		size *= DimensionFactorOfSafety;
		GUI.Label(new Rect(viewOrigin.x + topRight.x - size.x, viewOrigin.y + topRight.y, size.x, size.y), "<color=" + PageTextColour + ">" + text + "</color>", style);
		topOfNextRowBelow = viewOrigin.y + topRight.y + size.y;
	}

	protected Vector2 LabelAlignedTopRightFittedSize(float right, string text, GUIStyle style)
	{
		return LabelAlignedTopRightFittedSize(right, new GUIContent(text), style);
	}

	/// <summary>
	/// The available width is everything left of right, minus the label margin.
	/// </summary>
	protected Vector2 LabelAlignedTopRightFittedSize(float right, GUIContent content, GUIStyle style)
	{
		float width = right - GUISpec.Current.LabelHorizontalMargin;
		return LabelSize(content, style, width);
	}

	protected void LabelAlignedTopRightFittedWithSize(Vector2 topRight, string text, GUIStyle style, Vector2 size)
	{
		GUI.Label(new Rect(viewOrigin.x + topRight.x - size.x, viewOrigin.y + topRight.y, size.x, size.y), "<color=" + PageTextColour + ">" + text + "</color>", style);
	}

	/// <summary>
	/// The extra width extends leftward, so the right edge stays at topRight.x.
	/// </summary>
	protected void LabelAlignedTopRightWithSize(Vector2 topRight, GUIContent content, GUIStyle style, Vector2 size)
	{
		Rect area = new Rect(viewOrigin.x + topRight.x - size.x * 1.2f, viewOrigin.y + topRight.y, size.x * 1.2f, size.y); // Widened, as the content sometimes does not fill the full cell width
		GUI.Label(area, content, style);
	}

	/// <summary>
	/// Fakes an outline by drawing four copies of the text in ToolbarItemBackgroundColour, each
	/// shifted one pixel up, down, left or right. Call it before drawing the foreground label at
	/// foregroundPosition so the foreground covers the centre.
	/// </summary>
	protected void LabelBackground(string text, Rect foregroundPosition, GUIStyle style)
	{
		GUIContent outlineContent = new GUIContent("<color=" + ToolbarItemBackgroundColour + ">" + text + "</color>");
		Rect outlineAbove = new Rect(foregroundPosition.x, foregroundPosition.y - 1.0f, foregroundPosition.width, foregroundPosition.height);
		Rect outlineBelow = new Rect(foregroundPosition.x, foregroundPosition.y + 1.0f, foregroundPosition.width, foregroundPosition.height);
		Rect outlineLeft = new Rect(foregroundPosition.x - 1.0f, foregroundPosition.y, foregroundPosition.width, foregroundPosition.height);
		Rect outlineRight = new Rect(foregroundPosition.x + 1.0f, foregroundPosition.y, foregroundPosition.width, foregroundPosition.height);

		GUI.Label(outlineAbove, outlineContent, style);
		GUI.Label(outlineBelow, outlineContent, style);
		GUI.Label(outlineLeft, outlineContent, style);
		GUI.Label(outlineRight, outlineContent, style);
	}

	/// <summary>
	/// Centres a rect of the given size on centre, offset by viewOrigin.
	/// </summary>
	protected void LabelCentred(Vector2 centre, Vector2 size, GUIContent text, GUIStyle style)
	{
		Rect completeTransformRect = new Rect(viewOrigin.x + centre.x - size.x / 2.0f, viewOrigin.y + centre.y - size.y / 2.0f, size.x, size.y);
		GUI.Label(completeTransformRect, text, style);
	}

	protected void LabelCentredFitted(Vector2 centre, string text, GUIStyle style)
	{
		GUIContent content = new GUIContent(text);
		Vector2 size = style.CalcSize(content);
		LabelCentred(centre, size, content, style);
	}

	/// <summary>
	/// Width is fixed at maxWidth and height is whatever wrapping at that width needs.
	/// </summary>
	protected void LabelCentredFittedWithMaxWidth(Vector2 centre, string text, GUIStyle style, float maxWidth)
	{
		GUIContent content = new GUIContent(text);
		float height = style.CalcHeight(content, maxWidth);
		LabelCentred(centre, new Vector2(maxWidth, height), content, style);
	}

	/// <summary>
	/// Error label spanning from topLeft to the right screen edge, with its wrapped height.
	/// topOfNextRowBelow adds the label margin. The position is used as given, without viewOrigin.
	/// </summary>
	protected void LabelErrorRHS(Vector2 topLeft, string errorText, out float topOfNextRowBelow)
	{
		GUIContent content = new GUIContent(errorText);
		float width = Screen.width - topLeft.x; // Will do for now
		GUIStyle style = GUI.skin.customStyles[LabelErrorUnderneathLeftAlignedStyleIndex];
		float height = style.CalcHeight(content, width);
		topOfNextRowBelow = topLeft.y + height + GUISpec.Current.LabelVerticalMargin;
		Rect area = new Rect(topLeft.x, topLeft.y, width, height);
		GUI.Label(area, content, style);
	}

	/// <summary>
	/// Draws the error style with a precomputed size, offset by viewOrigin.
	/// </summary>
	protected void LabelErrorRHSWithSize(Vector2 topLeft, string errorText, Vector2 size)
	{
		GUIStyle style = GUI.skin.customStyles[LabelErrorUnderneathLeftAlignedStyleIndex];
		Rect area = new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, size.x, size.y);
		GUI.Label(area, errorText, style);
	}

	/// <summary>
	/// Draws the indicator label over the full area of the nth left toolbar slot; the notification
	/// style sets where the text sits inside it.
	/// </summary>
	protected void LabelNotificationIndicatorOnToolbarButtonFromLeft(int buttonFromLeft, string text)
	{
		Rect area = PositionButtonToolbarFromLeft(buttonFromLeft);
		GUIContent content = new GUIContent(text);
		GUIStyle style = GUI.skin.customStyles[LabelNotificationIndicatorStyleIndex];
		GUI.Label(area, content, style);
	}

	/// <summary>
	/// Single-line measured size, without the safety factor.
	/// </summary>
	protected Vector2 LabelSize(string text, GUIStyle style)
	{
		return style.CalcSize(new GUIContent(text));
	}

	/// <summary>
	/// Width is the natural width plus 10%, capped at maxWidth; height is measured at that width
	/// and then enlarged by 10%. Example: a natural width of 200 with a max of 180 gives a width of
	/// 180 (220 capped), and a wrapped height of 40 becomes 44.
	/// </summary>
	protected Vector2 LabelSize(GUIContent content, GUIStyle style, float maxWidth)
	{
		float minWidth;
		float naturalWidth;
		style.CalcMinMaxWidth(content, out minWidth, out naturalWidth);
		float width = Mathf.Min(naturalWidth * DimensionFactorOfSafety, maxWidth);
		float height = style.CalcHeight(content, width);
		Vector2 size = new Vector2(width, height * DimensionFactorOfSafety);
		return size;
	}

	/// <summary>
	/// Always uses the full maxWidth, unlike the GUIContent overload, and adds slack only to the
	/// height.
	/// </summary>
	protected Vector2 LabelSize(string text, GUIStyle style, float maxWidth)
	{
		GUIContent content = new GUIContent(text);
		float height = style.CalcHeight(content, maxWidth);
		Vector2 size = new Vector2(maxWidth, height * DimensionFactorOfSafety);
		return size;
	}

	/// <summary>
	/// Centres the symbol on both axes inside a toolbar-sized square moved in by the toolbar
	/// margins from buttonAreaTopLeft. For size 80 and a 30×40 symbol, the offsets are 25 and 20.
	/// </summary>
	protected void LabelSymbolForPageButton(Vector2 buttonAreaTopLeft, string symbol)
	{
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + symbol + "</color>");
		GUIStyle style = GUI.skin.customStyles[LabelPageButtonSymbolStyleIndex];
		Vector2 size = style.CalcSize(content);
		float areaLeft = viewOrigin.x + buttonAreaTopLeft.x + GUISpec.Current.ToolbarButtonHorizontalMargin;
		float areaTop = viewOrigin.y + buttonAreaTopLeft.y + GUISpec.Current.ToolbarButtonVerticalMargin;
		float leftMargin = (GUISpec.Current.ToolbarButtonSize - size.x) / 2.0f;
		float topMargin = (GUISpec.Current.ToolbarButtonSize - size.y) / 2.0f;
		float left = areaLeft + leftMargin;
		float top = areaTop + topMargin;
		Rect labelArea = new Rect(left, top, size.x, size.y);
		GUI.Label(labelArea, content, style);
	}

	/// <summary>
	/// Slot n from the left starts at n × (size + 2 × horizontal margin) + one margin, offset by
	/// viewOrigin.
	/// </summary>
	protected Rect PositionButtonToolbarFromLeft(int buttonFromLeft)
	{
		float left = buttonFromLeft * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin) + GUISpec.Current.ToolbarButtonHorizontalMargin;
		return new Rect(viewOrigin.x + left, viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
	}

	/// <summary>
	/// Counts slots from the right edge. Slot 0's left is Screen.width - (size + 2 × margin) +
	/// margin; for example, 1000 - 100 + 10 = 910 with size 80 and margin 10, leaving 10 pixels to
	/// the right edge.
	/// </summary>
	protected Rect PositionButtonToolbarFromRight(int buttonFromRight)
	{
		float left = Screen.width - (buttonFromRight + 1) * (GUISpec.Current.ToolbarButtonSize + 2.0f * GUISpec.Current.ToolbarButtonHorizontalMargin) + GUISpec.Current.ToolbarButtonHorizontalMargin;
		return new Rect(viewOrigin.x + left, viewOrigin.y + GUISpec.Current.ToolbarButtonVerticalMargin, GUISpec.Current.ToolbarButtonSize, GUISpec.Current.ToolbarButtonSize);
	}

	/// <summary>
	/// Bottom-anchored text field of ButtonHeight, raised one button margin above bottom and
	/// indented one button margin from left. Its position does not include viewOrigin.
	/// </summary>
	protected string TextFieldAlignedBottomLeft(float bottom, float left, float width, string text, int maxLength)
	{
		float top = bottom - GUISpec.Current.ButtonVerticalMargin - GUISpec.Current.ButtonHeight;
		float buttonLeft = left + GUISpec.Current.ButtonHorizontalMargin;
		Rect area = new Rect(buttonLeft, top, width, GUISpec.Current.ButtonHeight);
		return GUI.TextField(area, text, maxLength);
	}

	/// <summary>
	/// Height follows the current text wrapped at width plus 10%, so the field grows as wrapped
	/// text is typed.
	/// </summary>
	protected string TextFieldAlignedTopLeft(Vector2 topLeft, float width, string text, int maxLength = -1)
	{
		float height = GUI.skin.textField.CalcHeight(new GUIContent(text), width);
		height *= DimensionFactorOfSafety;
		Rect textbox = new Rect(viewOrigin.x + topLeft.x + GUISpec.Current.TextFieldExtraHorizontalMargin, viewOrigin.y + topLeft.y + GUISpec.Current.TextFieldExtraVerticalMargin, width, height);
		return GUI.TextField(textbox, text, maxLength);
	}

	/// <summary>
	/// Measures a sample containing capitals and descenders, so the height fits ordinary text
	/// before anything is entered.
	/// </summary>
	protected Vector2 TextFieldSize(float width)
	{
		float height = GUI.skin.textField.CalcHeight(new GUIContent("ABCgjy"), width);
		height *= DimensionFactorOfSafety;
		return new Vector2(width, height);
	}

	/// <summary>
	/// Draws a text field at a precomputed size, shifted by the text-field extra margins and by
	/// viewOrigin.
	/// </summary>
	protected string TextFieldAlignedTopLeftWithSize(Vector2 topLeft, string text, int maxLength, Vector2 size)
	{
		Rect textbox = new Rect(viewOrigin.x + topLeft.x + GUISpec.Current.TextFieldExtraHorizontalMargin, viewOrigin.y + topLeft.y + GUISpec.Current.TextFieldExtraVerticalMargin, size.x, size.y);
		return GUI.TextField(textbox, text, maxLength);
	}

	/// <summary>
	/// Centres a texture horizontally on topCentre.x and draws it with alpha blending turned off.
	/// </summary>
	protected void TextureAlignedTopCentre(Vector2 topCentre, Vector2 size, Texture texture, Rect texCoords)
	{
		GUI.DrawTextureWithTexCoords(new Rect(viewOrigin.x + topCentre.x - size.x * 0.5f, viewOrigin.y + topCentre.y, size.x, size.y), texture, texCoords, false);
	}

	/// <summary>
	/// Toggle sized to its text. Width is the natural width plus 10%, capped at maxWidth; height is
	/// the wrapped height at maxWidth but at least CheckBoxMinHeight. topOfNextRowBelow adds the
	/// checkbox margin and does not include viewOrigin.y.
	/// </summary>
	protected bool ToggleAlignedTopLeftFitted(Vector2 topLeft, bool value, string text, float maxWidth, out float topOfNextRowBelow)
	{
		GUIContent content = new GUIContent("<color=" + PageTextColour + ">" + text + "</color>");
		GUIStyle style = GUI.skin.GetStyle(BuiltInGUIStyleToggle);
		float height = style.CalcHeight(content, maxWidth);
		height = Mathf.Max(height, GUISpec.Current.CheckBoxMinHeight); // "bold's" descender seemed to be extending off the bottom of the dynamic height toggle button
		float beforeWidth;
		float natureWidth;
		style.CalcMinMaxWidth(content, out beforeWidth, out natureWidth);
		float width = Mathf.Min(maxWidth, natureWidth * DimensionFactorOfSafety);
		topOfNextRowBelow = topLeft.y + height + GUISpec.Current.CheckBoxVerticalMargin;
		Rect toggleArea = new Rect(viewOrigin.x + topLeft.x, viewOrigin.y + topLeft.y, width, height);
		return GUI.Toggle(toggleArea, value, content);
	}

	/// <summary>
	/// Sets isDirty when the toggle changes but never clears it, so one flag can collect changes
	/// from several toggles until the caller resets it.
	/// </summary>
	protected bool ToggleAlignedTopLeftFittedDirty(Vector2 topLeft, bool value, string text, float maxWidth, ref bool isDirty, out float topOfNextRowBelow)
	{
		bool result = ToggleAlignedTopLeftFitted(topLeft, value, text, maxWidth, out topOfNextRowBelow);
		if (result != value)
		{
			isDirty = true;
		}
		return result;
	}
	#endregion
}
