/*
 * Keeps a Canvas Scaler's scale factor equal to the physical-size scale that GUISpec computes from
 * screen DPI. Start applies the current value once, and OnGUI lets GUISpec re-check the screen
 * height on each GUI event and reapplies the scale when needed.
 */
using TorvaTia;
using UnityEngine;
using ZalraDor;

/// Add to canvases that have the Canvas Scaler component.
/// You need to set up the Scaler inspector param.
public class UIScaleSetterBehaviour : MonoBehaviour 
{
  public UnityEngine.UI.CanvasScaler Scaler;



  private void Start() 
  {
    float scale = GUISpec.GetPixelScaleFactorToMaintainConstantPhysicalSize();
    SafeDebug.Log("UIScaleSetterBehaviour.Start() retrieved scale of: " + scale);
    Scaler.scaleFactor = scale; 
    SafeDebug.Log(SafeDebug.eRichTextColour.normal, 
      "UIScaleSetterBehaviour.Start() set scale to: " 
      + Scaler.scaleFactor + ", it had a scale mode of: " + Scaler.uiScaleMode);
  }



  private void OnGUI() 
  {
    bool changed = GUISpec.OnGUI();
    
    // Only the first caller after a height change sees changed as true, so the comparison lets
    // every other instance pick up the new scale too.
    if (changed || Scaler.scaleFactor != GUISpec.GetPixelScaleFactorToMaintainConstantPhysicalSize())
    {
      Scaler.scaleFactor = GUISpec.GetPixelScaleFactorToMaintainConstantPhysicalSize(); 
      SafeDebug.Log(SafeDebug.eRichTextColour.normal, 
        "UIScaleSetterBehaviour.OnGUI() set scale to: " + Scaler.scaleFactor + ".");
    }
  }
}
