/*
 * Displays scenarios as a thumbnail grid and routes taps back to an IScenariosViewController. Init
 * builds a ThumbnailList over the scenario collection and passes this object as its event handler,
 * so item presses come back through OnListItemPressed and OnListItemAlternatePressed. Every action
 * is ignored while UserInteractionEnabled is false.
 */
using System;
using UnityEngine;
using ZalraDor;

public class ViewScenariosBehaviour : 
  ViewScrollingBehaviour, IViewBackBehaviour, IViewScenarios, IThumbnailListEventHandler
{
  public EditScenarioToolbarBehaviour EditToolbar;
  public Transform ScenariosGridParent;
  public GameObject ScenariosItemTemplate;
  private IGUIUtils guiUtils;
  private IInputWrapper inputWrapper;
  private ThumbnailList list;
  private IThumbnailedItemCollection<ScenariosItemUser> scenarios;
  private IScenariosViewController scenariosViewController;



  private void Start()
  {}
  


  private void Update()
  {}
  


  public void Init(
    IScenariosViewController svc, 
    IGUIMaker guiMaker,
    IGUIUtils guiUtils,
    IInputWrapper inputWrapper,
    IThumbnailedItemCollection<ScenariosItemUser> scenarios,
    ISpriteCache spriteCache)
  {
    base.Init(svc, guiMaker, guiUtils);
    this.guiUtils = guiUtils;
    this.inputWrapper = inputWrapper;
    this.scenarios = scenarios;
    scenariosViewController = svc;
    // The edit toolbar starts hidden; it is set up only for an item chosen by an alternate press.
    EditToolbar.gameObject.SetActive(false);
    list = new ThumbnailList(scenarios, guiUtils, inputWrapper, 
      ScenariosItemTemplate, this, ScenariosGridParent, spriteCache);
  }
  


  public void OnAddPressed()
  {
    if (UserInteractionEnabled)
    {
      scenariosViewController.OnNewScenario();
    }
  }
  
  
  
  public void OnBackPressed()
  {
    SafeDebug.Log("ViewScenariosBehaviour.OnBackPressed()");
    if (UserInteractionEnabled)
    {
      scenariosViewController.OnBack();
    }
  }



  public void OnListItemAlternatePressed(Guid assetID, Vector2 inputPoint)
  {
    SafeDebug.Log("ViewScenariosBehaviour.OnListItemAlternatePressed(" + assetID.ToString() + ")");
    ScenariosItemUser item;
    // An ID not found in the collection does nothing. Otherwise the toolbar is bound to that item
    // and placed relative to the input point.
    if (UserInteractionEnabled && scenarios.TryGetItem(assetID, out item))
    {
      SafeDebug.Log("Got item.");
      EditToolbar.Init(scenariosViewController, guiUtils, inputWrapper, item, scenarios);
      guiUtils.SetToolbarUIPositionFromInputPoint(
        inputPoint, EditToolbar.GetComponent<RectTransform>());
    }
  }
  


  public void OnListItemPressed(Guid assetID)
  {
    if (UserInteractionEnabled)
    {
      scenariosViewController.OnLoadScenario(assetID);
    }
  }
}
