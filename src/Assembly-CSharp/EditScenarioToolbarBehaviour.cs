using System;
using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

/// <summary>
/// The toolbar shown over a scenario after an alternate press on it: a field to rename the scenario and a
/// button to remove it. A press outside the toolbar hides it.
/// </summary>
public class EditScenarioToolbarBehaviour : EditToolbarBehaviour
{
  public InputField NameInput;
  private ScenariosItemUser scenario;
  private IThumbnailedItemCollection<ScenariosItemUser> scenarios;
  private IScenariosViewController scenariosViewController;



  public void Init(
    IScenariosViewController scenariosViewController,
    IGUIUtils guiUtils,
    IInputWrapper inputWrapper,
    ScenariosItemUser scenario,
    IThumbnailedItemCollection<ScenariosItemUser> scenarios)
  {
    base.Init(scenariosViewController, guiUtils, inputWrapper);
    this.scenariosViewController = scenariosViewController;
    this.scenario = scenario;
    this.scenarios = scenarios;
    // Names are stored URI-escaped, so the field shows the unescaped text and the user edits plain
    // characters.
    NameInput.text = Uri.UnescapeDataString(scenario.Name);
  }



  public void OnNameChanged(string notUsed)
  {
    string name = NameInput.text;
    // An empty field or unchanged text does nothing, so clearing the field never renames the
    // scenario. The comparison uses the unescaped forms.
    if (scenario != null && name.Length > 0 && name != Uri.UnescapeDataString(scenario.Name))
    {
      SafeDebug.Log("EditScenarioToolbarBehaviour.OnNameChanged(" + name + ")");
      scenario.Name = Uri.EscapeDataString(name);
      scenariosViewController.OnRenamedScenario();
    }
  }



  public void OnRemovePressed()
  {
    if (scenario != null)
    {
      SafeDebug.Log("EditScenarioToolbarBehaviour.OnRemovePressed()");
      Guid assetID = scenario.AssetID;
      // The scenario is cleared before the controller is told, so a second press or a later name
      // change does nothing.
      scenario = null;
      Hide();
      scenariosViewController.OnRemoveScenario(assetID);
    }
  }
}
