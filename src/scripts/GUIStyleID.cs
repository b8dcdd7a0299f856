/// <summary>
/// Indexes of the custom styles in the GUI skins (GUISkin.customStyles), in skin order, as GUIView's
/// ...StyleIndex constants give them.
/// </summary>
public enum GUIStyleID
{
	ButtonFontAwesomeTransparentToolbar = 2, // "buttonfontawesometransparenttoolbar"
	ButtonNoMinusPressed = 3, // "buttonnominuspressed"
	LabelDebugLog = 6, // "labeldebuglog"
	ButtonBackArrow = 7, // "buttonbackarrow"
	LabelHuge = 10, // "labelhuge"
	ButtonDebugLog = 11, // "buttondebuglog"
	BoxGridline = 12, // "boxgridline"
	LabelErrorUnderneath = 13, // "labelerrorunderneath"
	ButtonPageLabel = 14, // "buttonpagelabel"
	LabelLeftAligned = 15, // "labelleftaligned"
	LabelCentredWordWrapped = 17, // "labelcentredwordwrapped"
	LabelNotificationIndicator = 18, // "labelnotificationindicator"
	LabelToolbarTitle = 19, // "labeltoolbartitle"
	ButtonPopoverMinus = 20, // "buttonpopoverminus"
	ButtonPopoverMinusPressed = 22, // "buttonpopoverminuspressed"
	ButtonToolbarText = 23, // "buttontoolbartext"
	LabelLink = 24, // "labellink"
	LabelPageButtonSymbol = 25, // "labelpagebuttonsymbol"
	ButtonPageText = 28, // "buttonpagetext"
	LabelLinkHeaderFooter = 29, // "labellinkheaderfooter"
	BoxAlertDialog = 31, // "boxalertdialog"
	LabelThumbnailName = 33,
	ButtonFontAwesome = 35, // "buttonfontawesome"

	/// <summary>The style of a message in the middle of a page: the centred, word-wrapped label.</summary>
	MessageLabel = LabelCentredWordWrapped,
}
