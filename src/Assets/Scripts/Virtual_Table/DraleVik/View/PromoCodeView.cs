using UnityEngine;
using TorvaTia;

/// <summary>
/// View for the promo code screen.
/// </summary>
internal class PromoCodeView : BackViewVisualOnly
{
	#region -- Content text

	/// <summary>
	/// Title of the screen.
	/// </summary>
	private const string ViewTitle = "Redeem Promo Code";

	/// <summary>
	/// Label for instructions to backers.
	/// </summary>
	private const string PromoCodeExplanationLabelText = 
		"If you backed the Kickstarter, soon you will be able to enter a promo code here to receive your rewards.";
	
	/// <summary>
	/// Title of the promo code field.
	/// </summary>
	private const string PromoCodeTitle = "Promo Code:";
	
	/// <summary>
	/// Label of the redeem button.
	/// </summary>
	private const string RedeemButtonLabelText = "Redeem";

	/// <summary>
	/// Title of the status
	/// </summary>
	private const string StatusTitle = "Status:";
	
	/// <summary>
	/// Title of the new subscriptions.
	/// </summary>
	private const string SubscriptionsTitle = "New Subscriptions:";
	#endregion

	#region -- Declarations

	/// <summary>
	/// The promo code view controller.
	/// </summary>
	private IPromoCodeViewController promoCodeViewController;
	
	/// <summary>
	/// The vertical boundary of the centre of the screen
	/// </summary>
	private float pageCentre;
	
	/// <summary>
	/// The top of the field for entering the promo code.
	/// </summary>
	private float topOfPromoCodeField;
	
	/// <summary>
	/// The top of the redeem button.
	/// </summary>
	private float topOfRedeemButton;
	
	/// <summary>
	/// The size of the promo title label.
	/// </summary>
	private Vector2 promoTitleSize;
	
	/// <summary>
	/// The top of the error description.
	/// </summary>
	private float topOfErrorDescription;
	
	/// <summary>
	/// The size of the error label.
	/// </summary>
	private Vector2 labelErrorSize;
	
	/// <summary>
	/// The top of the new subscriptions field.
	/// </summary>
	private float topOfNewSubscriptions;

	/// <summary>
	/// The number of new subscriptions redeemed.
	/// </summary>
	private int newSubscriptions;

	/// <summary>
	/// The size of the subscriptions label
	/// </summary>
	private Vector2 subscriptionsSize;
	
	/// <summary>
	/// The top of the status label.
	/// </summary>
	private float topOfStatus;
	
	/// <summary>
	/// The size of the status label.
	/// </summary>
	private Vector2 statusSize;

	/// <summary>
	/// A value indicating whether to show the promo code field.
	/// </summary>
	private bool showPromoCodeField = true;
	
	/// <summary>
	/// The promo code entered by the user.
	/// </summary>
	private string promoCode = string.Empty;

	/// <summary>
	/// A value indicating whether or not to show an error.
	/// </summary>
	private bool showError;
	
	/// <summary>
	/// The error description to display.
	/// </summary>
	private string errorDescription = string.Empty;

	/// <summary>
	/// A value indicating whether or not to show the status label.
	/// </summary>
	private bool showStatus;
	
	/// <summary>
	/// The status text to display.
	/// </summary>
	private string status = string.Empty;
	
	/// <summary>
	/// A value indicating whether or not to show the new subscriptions.
	/// </summary>
	private bool showNewSubscriptions;
	#endregion

	#region --Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="PromoCodeView"/> class.
	/// </summary>
	/// <param name="promoCodeViewController">Promo code view controller.</param>
	public PromoCodeView(IPromoCodeViewController promoCodeViewController)
		: base(promoCodeViewController)
	{
		this.promoCodeViewController = promoCodeViewController;
	}

	#endregion

	#region -- Methods
	
	/// <summary>
	/// Update the GUI layout of the view.
	/// </summary>
	protected override void DetermineGUILayout()
	{
		base.DetermineGUILayout();

		this.pageCentre = Screen.width * 0.5f;
		float yPosition = GUISpec.Current.PageContentTop;

		// Controller state is copied here, so changes appear only after the next layout pass.
		this.showPromoCodeField = this.promoCodeViewController.ShowPromoCodeField;
		if (this.showPromoCodeField)
		{
			this.topOfPromoCodeField = yPosition;
			this.promoTitleSize = this.LabelAlignedTopRightFittedSize(
				this.pageCentre, PromoCodeTitle, LabelRightAlignedStyleName);
			this.topOfRedeemButton = this.topOfPromoCodeField + this.promoTitleSize.y;
			// Reserves two label heights: one for the field row and one for the Redeem button
			// below it.
			yPosition += 2.0f * this.promoTitleSize.y;
		}
		
		this.errorDescription = this.promoCodeViewController.ErrorDescription;
		this.showError = this.promoCodeViewController.ShowError;
		if (this.showError)
		{
			this.topOfErrorDescription = yPosition;
			this.labelErrorSize = this.LabelAlignedTopLeftFittedSize(
				this.pageCentre, this.errorDescription, LabelErrorUnderneathLeftAlignedStyleName);
			yPosition += this.labelErrorSize.y;
		}
		
		this.status = this.promoCodeViewController.Status;
		this.showStatus = this.promoCodeViewController.ShowStatus;
		if (this.showStatus)
		{
			this.topOfStatus = yPosition;
			this.statusSize = this.LabelAlignedTopLeftFittedSize(
				this.pageCentre, this.status, LabelLeftAlignedStyleName);
			yPosition += this.statusSize.y;
		}
		
		this.newSubscriptions = this.promoCodeViewController.SubscriptionsClaimed;
		this.showNewSubscriptions = this.promoCodeViewController.ShowSubscriptionsClaimed;
		if (this.showNewSubscriptions)
		{
			this.topOfNewSubscriptions = yPosition;
			this.subscriptionsSize = this.LabelAlignedTopLeftFittedSize(
				this.pageCentre, this.newSubscriptions.ToString(), LabelLeftAlignedStyleName);
			yPosition += this.subscriptionsSize.y;
		}
	}
	
	/// <summary>
	/// Draw the GUI for the promo code view.
	/// </summary>
	public override void OnGUI()
	{
		base.OnGUI();
		
		this.DrawToolbarTitle(ViewTitle, false);
		
		float height;
		Vector2 point;
		if (this.showPromoCodeField)
		{
			point = new Vector2(this.pageCentre, this.topOfPromoCodeField);
			this.LabelAlignedTopRightFittedWithSize(point, PromoCodeTitle, LabelRightAlignedStyleName, this.promoTitleSize);
			float buttonWidth;
			// Narrows the field by the scrollbar width.
			float fieldWidth = GUISpec.Current.LongTextFieldWidth - GUI.skin.verticalScrollbar.fixedWidth;
			// The input length limit reuses the email field length.
			this.promoCode = this.TextFieldAlignedTopLeft(point, fieldWidth, this.promoCode, GUISpec.Current.EmailTextFieldLength);
			if (this.ButtonPageAlignedTopLeftFittedWithMargin(
				new Vector2(this.pageCentre, this.topOfRedeemButton), RedeemButtonLabelText, out height, out buttonWidth))
			{
				// The current text is passed as-is, including when it is empty.
				this.promoCodeViewController.OnRedeem(this.promoCode);
			}
		}
		
		if (this.showError)
		{
			point = new Vector2(this.pageCentre, this.topOfErrorDescription);
			this.LabelErrorRHSWithSize(point, this.errorDescription, this.labelErrorSize);
		}
		
		if (this.showStatus)
		{
			point = new Vector2(this.pageCentre, this.topOfStatus);
			// The title is right-aligned and the value left-aligned at the same point, so they
			// meet at the page centre.
			this.LabelAlignedTopRightFitted(point, StatusTitle, LabelRightAlignedStyleName, out height);
			this.LabelAlignedTopLeftFitted(point, this.status, LabelLeftAlignedStyleName, out height);
		}
		
		if (this.showNewSubscriptions)
		{
			point = new Vector2(this.pageCentre, this.topOfNewSubscriptions);
			this.LabelAlignedTopRightFitted(point, SubscriptionsTitle, LabelRightAlignedStyleName, out height);
			this.LabelAlignedTopLeftFitted(point, this.newSubscriptions.ToString(), LabelLeftAlignedStyleName, out height);
		}
	}
	#endregion
}
