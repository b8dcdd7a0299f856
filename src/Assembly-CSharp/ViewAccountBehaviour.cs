/*
 * Renders an account screen from an IAccountViewController: the user name, subscription state,
 * shared-game controls and sync status. Init hooks the controller's DataChangedEvent. Each event
 * reruns UpdateContent, which reads the controller's properties, switches rows on or off, writes
 * text and finally calls DataWasUsed. Button handlers pass user actions straight back to the
 * controller, reading the game name from the input field. UpdateContent also looks up several
 * layout objects by name and logs their world rects and active states.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

public class ViewAccountBehaviour :
  ViewScrollingBehaviour, IViewBackBehaviour, IViewAccount
{
  /// <summary>
  /// Shown as the sync status when LastSuccessfulSync is DateTime.MinValue.
  /// </summary>
  private const string TextSyncStatusNever = "Never";
  private const string TextWithFreeTrial = "with free trial";

  /// <summary>
  /// SyncTitle switches between these two depending on whether a sync is running.
  /// </summary>
  private const string TitleLastSuccessfulSync = "Last Successful Sync:";
  private const string TitleSyncStatus = "Sync Status:";

  public Text UserName;

  public Text ActiveSubscriptionsText;

  public GameObject MonthlyButton;
  public Text MonthlyButtonText;
  public Text SubscriptionText;
  public GameObject SubscriptionErrorRow;
  public Text SubscriptionErrorText;

  public Text GameStatusText;

  public InputField GameNameInput;

  public GameObject GameErrorRow;
  public Text GameError;

  public GameObject CreateJoinGameRow;
  public GameObject GuestSpotsRow;
  public Text GuestSpotsText;
  public GameObject LeaveGameRow;

  public Text SyncTitle;
  public Text SyncStatus;
  public GameObject SyncErrorRow;
  public Text SyncErrorText;

  private IAccountViewController accountViewController;
  private GameObject accountBodySizer;
  private GameObject accountScrollContent;



  /// <summary>
  /// UpdateContent looks both objects up again itself on every refresh.
  /// </summary>
  private void Start()
  {
    accountBodySizer = GameObject.Find("Account Body Sizer");
    accountScrollContent = GameObject.Find("Account Scroll Content");
  }



  private void Update()
  {}
  


  /// <summary>
  /// Stores the controller, subscribes to its data changes and draws the first state at once, so
  /// the screen is filled even if no change event follows.
  /// </summary>
  public void Init(
    IAccountViewController accountViewController, 
    IGUIMaker guiMaker, 
    IGUIUtils guiUtils)
  {
    base.Init(accountViewController, guiMaker, guiUtils);
    this.accountViewController = accountViewController;
    accountViewController.DataChangedEvent += () => { UpdateContent(); };
    UpdateContent();
  }

	
  public void OnBackPressed()
  {
    accountViewController.OnBack();
  }


  public void OnCreateGamePressed()
  {
    // The raw input text is passed on; no trimming or empty check is done here.
    accountViewController.CreateGame(GameNameInput.text);
  }



  public void OnJoinGamePressed()
  {
    accountViewController.JoinGame(GameNameInput.text);
  }



  public void OnLeaveGamePressed()
  {
    accountViewController.LeaveGame();
  }


  public void OnLogOutPressed()
  {
    accountViewController.OnLogOut();
  }



  public void OnRaceTubPressed()
  {
    accountViewController.RaceTubMoon();
  }


  public void OnViewTubsPressed()
  {
    accountViewController.ViewTubs();
  }



  public void DebugSetActive(bool active)
  {
    gameObject.SetActive(active);
  }



  /// <summary>
  /// Rebuilds the whole screen from the controller state each time, so every row is set explicitly
  /// on or off rather than relying on its last state.
  /// </summary>
  private void UpdateContent()
  {
    // These lookups and the rects below feed only the diagnostic logs; a missing object leaves its
    // active flag false and its rect at the initial value.
    accountBodySizer = GameObject.Find("Account Body Sizer");
    GameObject accountScrollContainer = GameObject.Find("Account Scroll Container");
    accountScrollContent = GameObject.Find("Account Scroll Content");
    GameObject loggedInAs = GameObject.Find("Logged In As Title");

    bool loggedInActive = false;
    Rect loggedInRect = new Rect(1f, 2f, 3f, 4f);
    bool sizerActive = false; 
    Rect bodySizeRect = new Rect(1f, 2f, 3f, 4f); 
    bool scrollContainerActive = false; 
    Rect scrollContainerRect = new Rect(1f, 2f, 3f, 4f); 
    bool scrollContentActive = false; 
    Rect scrollContentRect = new Rect(1f, 2f, 3f, 4f); 

    RectTransform r = Container.GetComponent<RectTransform>();
    if (loggedInAs != null)
    {
      loggedInActive = loggedInAs.activeInHierarchy;
      loggedInRect = vl.GetWorldSpaceRect(loggedInAs.GetComponent<RectTransform>());
    }
    if (accountBodySizer != null)
    {
      sizerActive = accountBodySizer.activeInHierarchy;
      bodySizeRect = vl.GetWorldSpaceRect(accountBodySizer.GetComponent<RectTransform>());
    }
    if (accountScrollContainer != null)
    {
      scrollContainerActive = accountScrollContainer.activeInHierarchy;
      RectTransform rt = accountScrollContainer.GetComponent<RectTransform>();
      scrollContainerRect = vl.GetWorldSpaceRect(rt);
      SafeDebug.Log("Account Scroll Container active: " + scrollContainerActive + ", worldRect: " + scrollContainerRect
        + ", anchorMin: " + rt.anchorMin.ToString() 
        + ", anchorMax: " + rt.anchorMax.ToString()
        + ", anchoredPosition: " + rt.anchoredPosition.ToString()
        + ", offsetMin: " + rt.offsetMin.ToString()
        + ", offsetMax: " + rt.offsetMax.ToString()
        + ", pivot: " + rt.pivot.ToString());
    }
    if (accountScrollContent != null)
    {
      scrollContentActive = accountScrollContent.activeInHierarchy;
      scrollContentRect = 
        vl.GetWorldSpaceRect(accountScrollContent.GetComponent<RectTransform>());
    }

    UserName.text = accountViewController.UserName;
    // A non-empty TubStatus message takes priority over the ActiveTubs count. TubStatus must not
    // be null here, since its Length is read directly.
    if (accountViewController.TubStatus.Length > 0)
    {
      ActiveSubscriptionsText.text = accountViewController.TubStatus;
    }
    else
    {
      ActiveSubscriptionsText.text = accountViewController.ActiveTubs.ToString();
    }

    // When there is a price to show, the monthly button carries the MoonBryce text, and the line
    // below says 'with free trial' only when a trial is offered. Otherwise the button is hidden
    // and the line shows MoonStatus instead.
    if (accountViewController.ShowMoonBryce)
    {
      MonthlyButtonText.text = accountViewController.MoonBryce;
      MonthlyButton.SetActive(true);

      if (accountViewController.ShowMoonFreeTrial)
      {
        SubscriptionText.text = TextWithFreeTrial;
        SubscriptionText.gameObject.SetActive(true);
      }
      else
      {
        SubscriptionText.gameObject.SetActive(false);
      }
    }
    else
    {
      MonthlyButton.SetActive(false);
      SubscriptionText.text = accountViewController.MoonStatus;
      SubscriptionText.gameObject.SetActive(true);
    }

    // The error row shows only for a non-empty MoonTubError; null and empty both hide it.
    if (string.IsNullOrEmpty(accountViewController.MoonTubError))
    {
      SubscriptionErrorRow.SetActive(false);
    }
    else
    {
      SubscriptionErrorText.text = accountViewController.MoonTubError;
      SubscriptionErrorRow.SetActive(true);
    }

    // Three exclusive layouts are possible. Ready to enter shows the name input with create/join
    // and any error. In a game shows the status, free guest spots and leave. Otherwise only the
    // status text shows. IsReadyToEnterAGame is tested first, so it wins if IsInGame is also true.
    if (accountViewController.IsReadyToEnterAGame)
    {
      GameNameInput.gameObject.SetActive(true);
      GameStatusText.gameObject.SetActive(false);

      if (accountViewController.GameDidError)
      {
        GameError.text = accountViewController.GameErrorDescription;
        GameErrorRow.SetActive(true);
      }
      else
      {
        GameErrorRow.SetActive(false);
      }

      CreateJoinGameRow.SetActive(true);
      GuestSpotsRow.SetActive(false);
      LeaveGameRow.SetActive(false);
    }
    else if (accountViewController.IsInGame)
    {
      GameNameInput.gameObject.SetActive(false);
      GameStatusText.text = accountViewController.GameStatusDescription;
      GameStatusText.gameObject.SetActive(true);

      GameErrorRow.SetActive(false);
      CreateJoinGameRow.SetActive(false);
      GuestSpotsRow.SetActive(true);
      GuestSpotsText.text = accountViewController.GameGuestSpotsAvailable.ToString();
      LeaveGameRow.SetActive(true);
    } 
    else
    {
      GameNameInput.gameObject.SetActive(false);
      GameStatusText.text = accountViewController.GameStatusDescription;
      GameStatusText.gameObject.SetActive(true);

      GameErrorRow.SetActive(false);
      CreateJoinGameRow.SetActive(false);
      GuestSpotsRow.SetActive(false);
      LeaveGameRow.SetActive(false);
    }

    if (accountViewController.SyncInProgress)
    {
      SyncTitle.text = TitleSyncStatus;
      SyncStatus.text = accountViewController.SyncStatusMessage;
    }
    else
    {
      SyncTitle.text = TitleLastSuccessfulSync;
      // DateTime.MinValue means no sync has succeeded yet and is shown as 'Never'.
      if (accountViewController.LastSuccessfulSync == DateTime.MinValue)
      {
        SyncStatus.text = TextSyncStatusNever;
      }
      else
      {
        // The 'g' format gives the current culture's short date plus short time.
        SyncStatus.text = accountViewController.LastSuccessfulSync.ToString("g");
      }
    }

    if (accountViewController.ShowSyncError)
    {
      SyncErrorText.text = accountViewController.SyncErrorDescription;
      SyncErrorRow.SetActive(true);
    }
    else
    {
      SyncErrorRow.SetActive(false);
    }

    SafeDebug.Log(
      "bodySizeRect: " + bodySizeRect + ", active: " + sizerActive + 
      ",  scrollContentRect: " + scrollContentRect + ", active: " + scrollContentActive + ", logged in as active: "
      + loggedInActive + " with Rect: " + loggedInRect); 

    // Reported after every property has been read, so the controller can tell that the latest data
    // was displayed.
    accountViewController.DataWasUsed();
  }
}
