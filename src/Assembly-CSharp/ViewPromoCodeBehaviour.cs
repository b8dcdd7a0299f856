/*
 * Shows a promo-code entry form driven by an IPromoCodeViewController. Init subscribes
 * UpdateContent to the controller's DataChangedEvent and draws once. Pressing Redeem hands the
 * typed code to the controller, and the resulting state arrives through the next change event.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

public class ViewPromoCodeBehaviour : 
  ViewScrollingBehaviour, IViewBackBehaviour, IViewPromoCode
{
  public GameObject CodeRow;
  public InputField PromoCodeInput;
  public Text PromoCodeError;
  public Text PromoCodeStatus;
  public Button RedeemButton;

  public GameObject NewSubscriptionsRow;
  public Text NewSubscriptionsText;

  private IPromoCodeViewController promoCodeViewController;



  private void Start()
  {}
  


  private void Update()
  {}
  


  public void Init(
    IPromoCodeViewController promoCodeViewController, 
    IGUIMaker guiMaker, 
    IGUIUtils guiUtils)
  {
    base.Init(promoCodeViewController, guiMaker, guiUtils);
    this.promoCodeViewController = promoCodeViewController;
    promoCodeViewController.DataChangedEvent += UpdateContent;
    UpdateContent();
  }
  
  
  
  public void OnBackPressed()
  {
    promoCodeViewController.OnBack();
  }
  


  public void OnRedeemPressed()
  {
    // The code is passed exactly as typed, with no trimming or validation here.
    string promoCode = PromoCodeInput.text;
    promoCodeViewController.OnRedeem(promoCode);
  }



  /// <summary>
  /// Picks one of three layouts. ShowError is tested before ShowStatus, so an error wins: the form,
  /// Redeem and the error are visible. Status alone hides the form and Redeem and shows only the
  /// status text. With neither, the form and Redeem show, plus the claimed-subscriptions count when
  /// ShowSubscriptionsClaimed is set.
  /// </summary>
  private void UpdateContent()
  {
    if (promoCodeViewController.ShowError)
    {
      PromoCodeStatus.gameObject.SetActive(false);
      CodeRow.gameObject.SetActive(true);
      PromoCodeError.text = promoCodeViewController.ErrorDescription;
      PromoCodeError.gameObject.SetActive(true);
      RedeemButton.gameObject.SetActive(true);
      NewSubscriptionsRow.gameObject.SetActive(false);
    }
    else
    {
      PromoCodeError.gameObject.SetActive(false);
      
      if (promoCodeViewController.ShowStatus)
      {
        PromoCodeStatus.text = promoCodeViewController.Status;
        PromoCodeStatus.gameObject.SetActive(true);
        CodeRow.gameObject.SetActive(false);
        RedeemButton.gameObject.SetActive(false);
        NewSubscriptionsRow.SetActive(false);
      }
      else
      {
        PromoCodeStatus.gameObject.SetActive(false);
        CodeRow.gameObject.SetActive(true);
        RedeemButton.gameObject.SetActive(true);

        if (promoCodeViewController.ShowSubscriptionsClaimed)
        {
          NewSubscriptionsText.text = 
            promoCodeViewController.SubscriptionsClaimed.ToString();
          NewSubscriptionsRow.SetActive(true);
        }
        else
        {
          NewSubscriptionsRow.SetActive(false);
        }
      }
    }
  }
}
