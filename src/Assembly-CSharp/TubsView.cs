/*
 * Shows a subscriptions page with these parts: the active count or status, a monthly row, an
 * optional purchase error and three information paragraphs. The monthly row holds either a price
 * button with a free-trial note or a status label. DetermineGUILayout measures each block and
 * stacks it downward from PageContentTop using a running y, storing tops and sizes in fields.
 * OnGUI only draws from those fields. GUIRelayoutIsNeeded asks for a new layout when the monthly
 * price visibility or status changes. When the stack is taller than the screen, drawing goes
 * through a scroll view that Update advances every frame.
 */
using System;
using UnityEngine;
using TorvaTia;
using ZalraDor;

internal class TubsView : BackViewVisualOnly
{
	private const string GuestsAccountsInfoMessage = "You can have multiple subscriptions at the same time.  Each additional one beyond the first will be used for guests so that others can join your game without needing a subscription themselves.  Each game has one free guest spot.";

	private const string ActiveTubsTitle = "Active:";

	private const string TubAnnual = "Annual:";

	private const string TubMonthly = "Monthly:";

	private const string GettingBryce = "Getting price...";

	private const string FreeTrialText = "with free trial";

	private const string TubApplicability = "Each subscription can be used on any and all platforms, regardless of where it was purchased, as long as you log in with the same account.";

	private const string TubWhatFor = "A subscription lets you create and join multiplayer games.";

	private ITubsViewController tubsViewController;

	private PhysicsVerticalScrollView scrollView;

	/// <summary>
	/// Set by layout when the content is taller than the screen; OnGUI then wraps drawing in
	/// scrollView, and every stored top is relative to the scroll content.
	/// </summary>
	private bool showInScrollView;

	private Vector2 scrollViewInternalSize;

	/// <summary>
	/// These hold the values seen at the last relayout check and are compared each frame to detect
	/// changes in the monthly row.
	/// </summary>
	private string lastMoonStatus = string.Empty;

	private bool lastShowMoonBryce;

	/// <summary>
	/// This is the x of the page's midline. Titles are right-aligned to it and values are
	/// left-aligned from it.
	/// </summary>
	private float pageCentre;

	private float topOfGuestAccountInfo;

	private GUIContent guestAccountsInfoContent;

	private float guestAccountMessageHeight;

	private Vector2 guestAccountsMessageSize;

	private float topOfActiveTubs;

	private GUIContent activeTubsTitleContent;

	private Vector2 activeTubsTitleSize;

	private GUIContent tubStatusContent;

	private Vector2 tubStatusSize;

	private float topOfNewAnnual;

	private float topOfNewAnnualTitle;

	private GUIContent freeTrialContent;

	private Vector2 freeTrialSize;

	private float topOfNewMonthly;

	private float topOfNewMonthlyTitle;

	private GUIContent newMonthlyContent;

	private Vector2 newMonthlySize;

	private GUIContent newMonthlyPriceContent;

	private GUIContent newMonthlyStatusContent;

	private Vector2 newMonthlyStatusSize;

	private Vector2 topLeftOfMonthlyFreeTrial;

	private float topOfMonthlyRaceError;

	private string monthlyRaceErrorText;

	private Vector2 monthlyRaceErrorSize;

	private Vector2 priceSize;

	private float topOfWhatFor;

	private GUIContent whatForContent;

	private Vector2 whatForSize;

	private float topOfNewApplicability;

	private GUIContent newApplicabilityContent;

	private Vector2 newApplicabilitySize;

	private GUIContent newMonthlyBuyContent;

	private Vector2 newMonthlyBuySize;

	public TubsView(ITubsViewController tubsViewController)
		: base(tubsViewController)
	{
		this.tubsViewController = tubsViewController;
		scrollView = new PhysicsVerticalScrollView();
	}

	protected override void DetermineGUILayout()
	{
		base.DetermineGUILayout();
		float num = GUISpec.Current.PageContentTop;
		// Width excludes the skin's vertical scrollbar. num3 is the right half of that width, used
		// as the wrap width for the error text.
		float num2 = (float)Screen.width - GUI.skin.verticalScrollbar.fixedWidth;
		pageCentre = num2 * 0.5f;
		float num3 = num2 - pageCentre;
		topOfActiveTubs = num;
		activeTubsTitleContent = new GUIContent("<color=#402e22>Active:</color>");
		activeTubsTitleSize = LabelAlignedTopRightFittedSize(pageCentre, activeTubsTitleContent, LabelRightAlignedStyleName);
		string text = string.Empty;
		// Shows the controller's status message when there is one; otherwise it shows the active
		// subscription count.
		if (tubsViewController.Status.Length > 0)
		{
			text = tubsViewController.Status;
		}
		else
		{
			text = tubsViewController.ActiveTubsCount.ToString();
		}
		tubStatusContent = new GUIContent("<color=#402e22>" + text + "</color>");
		tubStatusSize = LabelAlignedTopLeftFittedSize(pageCentre, tubStatusContent, LabelLeftAlignedStyleName);
		SafeDebug.Log("Active subs title size: " + activeTubsTitleSize + ", active subs text size: " + tubStatusSize);
		// The next row starts below the status text, using its height only.
		num += tubStatusSize.y;
		topOfNewMonthly = num;
		// The title is moved down by the label-to-button correction so that its text lines up with
		// the price button text beside it.
		topOfNewMonthlyTitle = topOfNewMonthly + GUISpec.Current.LabelTextToPageButtonTextAlignmentVerticalCorrection;
		newMonthlyContent = new GUIContent("<color=#402e22>Monthly:</color>");
		newMonthlySize = LabelAlignedTopRightFittedSize(pageCentre, newMonthlyContent, LabelRightAlignedStyleName);
		Vector2 zero = Vector2.zero;
		// When a price is shown, the row height comes from the title and the button is measured.
		// Otherwise a status label is measured and priceSize stays zero.
		if (tubsViewController.ShowMoonBryce)
		{
			newMonthlyPriceContent = new GUIContent("<color=#402e22>" + tubsViewController.MoonBryce + "</color>");
			zero = ButtonPageFittedWithMarginSize(tubsViewController.MoonBryce);
			num = topOfNewMonthlyTitle + newMonthlySize.y;
		}
		else
		{
			newMonthlyStatusContent = new GUIContent("<color=#402e22>" + tubsViewController.MoonStatus + "</color>");
			newMonthlyStatusSize = LabelAlignedTopLeftFittedSize(pageCentre, newMonthlyStatusContent, LabelLeftAlignedStyleName);
			num = topOfNewMonthlyTitle + newMonthlyStatusSize.y;
		}
		priceSize = zero;
		freeTrialContent = new GUIContent("<color=#402e22>with free trial</color>");
		// The free-trial note starts to the right of the price button plus one label margin.
		float num4 = pageCentre + priceSize.x + GUISpec.Current.LabelHorizontalMargin;
		freeTrialSize = LabelAlignedTopLeftFittedSize(num4, freeTrialContent, LabelLeftAlignedStyleName);
		// If the note is taller than the button's text height, the monthly row moves down by the
		// excess and y gains twice it. Example: button 40, correction 5 and note 45 give an excess
		// of 10, so the row moves +10 and y moves +20.
		float num5 = priceSize.y - GUISpec.Current.LabelTextToPageButtonTextAlignmentVerticalCorrection;
		if (freeTrialSize.y > num5)
		{
			float num6 = freeTrialSize.y - num5;
			topOfNewMonthly += num6;
			topOfNewMonthlyTitle += num6;
			num += 2f * num6;
		}
		topLeftOfMonthlyFreeTrial = new Vector2(num4, topOfNewMonthlyTitle);
		topOfMonthlyRaceError = num;
		monthlyRaceErrorText = tubsViewController.MoonRaceError;
		// Error height is measured in custom style 13 at the right-half width; with no error the
		// block takes no space.
		if (monthlyRaceErrorText.Length > 0)
		{
			GUIContent content = new GUIContent(monthlyRaceErrorText);
			GUIStyle gUIStyle = GUI.skin.customStyles[13];
			float height = gUIStyle.CalcHeight(content, num3);
			monthlyRaceErrorSize = new Vector2(num3, height);
			num += monthlyRaceErrorSize.y;
		}
		else
		{
			monthlyRaceErrorSize = Vector2.zero;
		}
		topOfWhatFor = num;
		whatForContent = new GUIContent("<color=#402e22>A subscription lets you create and join multiplayer games.</color>");
		whatForSize = LabelAlignedTopLeftFittedSize(0f, whatForContent, LabelLeftAlignedStyleName);
		num += whatForSize.y;
		topOfNewApplicability = num;
		newApplicabilityContent = new GUIContent("<color=#402e22>Each subscription can be used on any and all platforms, regardless of where it was purchased, as long as you log in with the same account.</color>");
		newApplicabilitySize = LabelAlignedTopLeftFittedSize(0f, newApplicabilityContent, LabelLeftAlignedStyleName);
		num += newApplicabilitySize.y;
		topOfGuestAccountInfo = num;
		guestAccountsInfoContent = new GUIContent("<color=#402e22>You can have multiple subscriptions at the same time.  Each additional one beyond the first will be used for guests so that others can join your game without needing a subscription themselves.  Each game has one free guest spot.</color>");
		// Guest info advances y by its height in custom style 15 at full screen width, while
		// drawing uses the size from the fitted-label helper.
		guestAccountMessageHeight = GUI.skin.customStyles[15].CalcHeight(guestAccountsInfoContent, (float)Screen.width);
		guestAccountsMessageSize = LabelAlignedTopLeftFittedSize(0f, guestAccountsInfoContent, LabelLeftAlignedStyleName);
		num += guestAccountMessageHeight;
		// On overflow, every top is shifted up by PageContentTop so it is relative to the scroll
		// content. The inner height is the content bottom minus that offset: a bottom of 2200 with
		// PageContentTop 120 gives 2080.
		if (num > (float)Screen.height)
		{
			showInScrollView = true;
			float num7 = GUISpec.Current.PageContentTop;
			topOfActiveTubs -= num7;
			topOfNewAnnualTitle -= num7;
			topOfNewAnnual -= num7;
			topOfNewMonthlyTitle -= num7;
			topOfNewMonthly -= num7;
			topLeftOfMonthlyFreeTrial.y -= num7;
			topOfMonthlyRaceError -= num7;
			topOfWhatFor -= num7;
			topOfNewApplicability -= num7;
			topOfGuestAccountInfo -= num7;
			scrollViewInternalSize = new Vector2(num2, num - num7);
		}
		else
		{
			showInScrollView = false;
		}
	}

	protected override bool GUIRelayoutIsNeeded()
	{
		// Returns true once per change of ShowMoonBryce or MoonStatus and records the new values,
		// so the next check defers to the base until they change again.
		if (lastShowMoonBryce != tubsViewController.ShowMoonBryce || !lastMoonStatus.Equals(tubsViewController.MoonStatus))
		{
			lastShowMoonBryce = tubsViewController.ShowMoonBryce;
			lastMoonStatus = tubsViewController.MoonStatus;
			SafeDebug.Log("GUI relayout needed");
			return true;
		}
		return base.GUIRelayoutIsNeeded();
	}

	public override void OnGUI()
	{
		base.OnGUI();
		DrawToolbarTitle("Subscriptions", false);
		if (ButtonToolbarText("Promo Code"))
		{
			// The Promo Code toolbar button hands the tap to the controller.
			tubsViewController.OnRedeemPromoCode();
		}
		if (showInScrollView)
		{
			// The scroll window covers the screen below the toolbar, and the inner rect is the
			// measured content size.
			Rect windowSize = new Rect(0f, GUISpec.Current.ToolbarHeight, Screen.width, Screen.height - GUISpec.Current.ToolbarHeight);
			Rect innerSize = new Rect(0f, 0f, scrollViewInternalSize.x, scrollViewInternalSize.y);
			scrollView.Begin(windowSize, innerSize);
		}
		Vector2 viewTopLeft = new Vector2(pageCentre, topOfActiveTubs);
		LabelAlignedTopRightWithSize(viewTopLeft, activeTubsTitleContent, LabelRightAlignedStyleName, activeTubsTitleSize);
		LabelAlignedTopLeftWithSize(viewTopLeft, tubStatusContent, LabelLeftAlignedStyleName, tubStatusSize);
		viewTopLeft = new Vector2(pageCentre, topOfNewMonthly);
		Vector2 viewTopLeft2 = new Vector2(pageCentre, topOfNewMonthlyTitle);
		LabelAlignedTopRightWithSize(viewTopLeft2, newMonthlyContent, LabelRightAlignedStyleName, newMonthlySize);
		// Same branch as in layout: either the price button, whose tap calls OnRaceTubMoon, plus
		// the free-trial note, or the status label.
		if (tubsViewController.ShowMoonBryce)
		{
			if (ButtonPageAlignedTopLeftWithMargin(viewTopLeft, newMonthlyPriceContent, priceSize))
			{
				tubsViewController.OnRaceTubMoon();
			}
			LabelAlignedTopLeftWithSize(topLeftOfMonthlyFreeTrial, freeTrialContent, LabelLeftAlignedStyleName, freeTrialSize);
		}
		else
		{
			LabelAlignedTopLeftWithSize(viewTopLeft2, newMonthlyStatusContent, LabelLeftAlignedStyleName, newMonthlyStatusSize);
		}
		// Error text is re-read every frame, but its position and size come from the most recent
		// layout.
		monthlyRaceErrorText = tubsViewController.MoonRaceError;
		if (monthlyRaceErrorText.Length > 0)
		{
			viewTopLeft = new Vector2(pageCentre, topOfMonthlyRaceError);
			LabelErrorRHSWithSize(viewTopLeft, monthlyRaceErrorText, monthlyRaceErrorSize);
		}
		Vector2 viewTopLeft3 = new Vector2(0f, topOfWhatFor);
		LabelAlignedTopLeftWithSize(viewTopLeft3, whatForContent, LabelLeftAlignedStyleName, whatForSize);
		Vector2 viewTopLeft4 = new Vector2(0f, topOfNewApplicability);
		LabelAlignedTopLeftWithSize(viewTopLeft4, newApplicabilityContent, LabelLeftAlignedStyleName, newApplicabilitySize);
		Vector2 viewTopLeft5 = new Vector2(0f, topOfGuestAccountInfo);
		LabelAlignedTopLeftWithSize(viewTopLeft5, guestAccountsInfoContent, LabelLeftAlignedStyleName, guestAccountsMessageSize);
		// End is under the same flag as Begin, so the two calls always pair within a frame.
		if (showInScrollView)
		{
			scrollView.End();
		}
	}

	public override void Update()
	{
		base.Update();
		// The scroll view is advanced every frame, even when it is not drawn.
		scrollView.Update();
	}
}
