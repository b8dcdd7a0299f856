/*
 * Binds six on/off settings to toggles in both directions. Init copies the current values from
 * ISettingsInfo into the toggles and subscribes to each setting's change event, so outside changes
 * move the matching toggle. User changes go the other way: each OnToggle handler reads its
 * toggle's isOn and passes it to the ISettingsViewController.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaTia;
using ZalraDor;

public class ViewSettingsBehaviour :
  ViewScrollingBehaviour, IViewBackBehaviour, IViewSettings
{
  private ISettingsViewController settingsViewController;
  public Toggle MapsStartHiddenToggle;
  public Toggle ShowGridToggle;
  public Toggle MinisAlwaysFaceYouToggle;
  public Toggle NameMinisWhenAddingToggle;
  public Toggle ShowMiniNamesToggle;
  public Toggle SnapToGridToggle;



  private void Start()
  {}
  


  private void Update()
  {}
  


  public void Init(
    ISettingsViewController svc, 
    IGUIMaker guiMaker, 
    IGUIUtils guiUtils,
    ISettingsInfo settings)
  {
    base.Init(svc, guiMaker, guiUtils);
    settingsViewController = svc;
    MapsStartHiddenToggle.isOn = settings.MapsStartHidden;
    ShowGridToggle.isOn = settings.ShowGrid;
    NameMinisWhenAddingToggle.isOn = settings.NameMinisWhenAdding;
    // The MinisFaceCamera setting maps onto MinisAlwaysFaceYouToggle, so the names differ between
    // the two sides.
    MinisAlwaysFaceYouToggle.isOn = settings.MinisFaceCamera;
    ShowMiniNamesToggle.isOn = settings.ShowMiniNames;
    SnapToGridToggle.isOn = settings.SnapToGrid;

    // Subscribed after the initial values are copied. The handlers below only set isOn and do not
    // call the controller.
    settings.MapsStartHiddenChanged += OnMapsStartHiddenChanged;
    settings.MinisFaceCameraChanged += OnMinisAlwaysFaceYouChanged;
    settings.NameMinisWhenAddingChanged += OnNameMinisWhenAddingChanged;
    settings.ShowGridChanged += OnShowGridChanged;
    settings.ShowMiniNamesChanged += OnShowMiniNamesChanged;
    settings.SnapToGridChanged += OnSnapToGridChanged;
  }
  


  public void OnBackPressed()
  {
    if (UserInteractionEnabled)
    {
      settingsViewController.OnBack();
    }
  }



  private void OnMapsStartHiddenChanged(bool startHidden)
  {
    MapsStartHiddenToggle.isOn = startHidden;
  }



  private void OnMinisAlwaysFaceYouChanged(bool faceYou)
  {
    MinisAlwaysFaceYouToggle.isOn = faceYou;
  }



  private void OnNameMinisWhenAddingChanged(bool nameMinis)
  {
    NameMinisWhenAddingToggle.isOn = nameMinis;
  }



  private void OnShowGridChanged(bool showGrid)
  {
    ShowGridToggle.isOn = showGrid;
  }



  private void OnShowMiniNamesChanged(bool showNames)
  {
    ShowMiniNamesToggle.isOn = showNames;
  }



  private void OnSnapToGridChanged(bool snap)
  {
    SnapToGridToggle.isOn = snap;
  }



  public void OnToggleMapsStartHiddenChanged(bool notUsed)
  {
    // The event argument is ignored and the toggle's own isOn is read instead, which gives the
    // value after the change.
    settingsViewController.OnMapsStartHiddenChanged(MapsStartHiddenToggle.isOn);
  }



  public void OnToggleMinisFaceCameraChanged(bool notUsed)
  {
    settingsViewController.OnMinisFaceCameraChanged(MinisAlwaysFaceYouToggle.isOn);
  }



  public void OnToggleNameMiniWhenAddingChanged(bool notUsed)
  {
    settingsViewController.OnNameMinisWhenAddingChanged(NameMinisWhenAddingToggle.isOn);
  }



  public void OnToggleShowGridChanged(bool notUsed)
  {
    settingsViewController.OnShowGridChanged(ShowGridToggle.isOn);
  }



  public void OnToggleShowMiniNamesChanged(bool notUsed)
  {
    settingsViewController.OnShowMiniNamesChanged(ShowMiniNamesToggle.isOn);
  }



  public void OnToggleSnapToGridChanged(bool notUsed)
  {
    settingsViewController.OnSnapToGridChanged(SnapToGridToggle.isOn);
  }
}
