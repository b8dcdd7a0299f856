/*
 * Holds the global GUI state: which of four IGUISpec layouts and GUISkins fits the screen, and the
 * scale factor that keeps UI at a constant physical size. Skins and a CanvasScaler are registered
 * through SetSkins. OnGUI, called per GUI event, reselects the spec only when Screen.height
 * differs from the last height seen, and applies the current skin each time. Selection reads the
 * display's vertical DPI, picks high or low resolution from it and a bigger or smaller screen from
 * the height, then stores DPI / 96 as the scale.
 */
using UnityEngine;
using ZalraDor;

namespace TorvaTia
{
  public static class GUISpec
  {
    /// <summary>
    /// Height limits in pixels above which a screen counts as bigger: 400 for low-DPI displays and
    /// 800 for high-DPI ones.
    /// </summary>
    const int LowResBigScreenThreshold = 400;  
    const int HighResBigScreenThreshold = 800;  

    const int iPhoneHeight = 320;
    const int iPhoneRetinaHeight = 640;
    const int iPadHeight = 768;
    
    /// <summary>
    /// Used until the first OnGUI call picks a spec from the actual screen.
    /// </summary>
    private static IGUISpec spec = new GUISpecHighResBiggerScreen(); // Default state

    private static GUISkin  lowResSmallerScreen = null;
    private static GUISkin  lowResBiggerScreen = null;
    private static GUISkin  highResSmallerScreen = null;
    private static GUISkin  highResBiggerScreen = null;
    private static GUISkin  currentSkin = null;

    /// <summary>
    /// Stays 1 until SpecForScreenSize first runs.
    /// </summary>
    private static float scale = 1f;

    private static UnityEngine.UI.CanvasScaler scaler = null;

    /// <summary>
    /// Starts at 0, so the first OnGUI call with a non-zero height always selects a spec.
    /// </summary>
    private static int prevHeight = 0;



    public static IGUISpec Current
    {
      get { return spec; }
    }
    

    public static GUISkin CurrentSkin
    {
      get { return currentSkin; }
    }

    /// Returns true if the spec was just changed due to a screen size change.
    public static bool OnGUI()
    {
      bool changed = false;
      int height = Screen.height;
      
      if (height != prevHeight)
      {
        spec = SpecForScreenSize(height);
        changed = true;
      }

      // Applied on every call, not only on change; currentSkin is null until a spec has been
      // chosen.
      GUI.skin = currentSkin;

      return changed;
    }



    /// Returns the scale factor for UI layouts to maintain a constant physical size.
    public static float GetPixelScaleFactorToMaintainConstantPhysicalSize()
    {
      return scale;
    }



    /// <summary>
    /// New skins take effect only at the next spec selection, because currentSkin is set only in
    /// SpecForScreenSize.
    /// </summary>
    private static void SetSkins(
        GUISkin lowResSmallerScreenIn,
        GUISkin lowResBiggerScreenIn,
        GUISkin highResSmallerScreenIn,
        GUISkin highResBiggerScreenIn) 
    {
      SafeDebug.Log(SafeDebug.eRichTextColour.normal, "SetSkins()");

      if (lowResBiggerScreen == null)
      {
        SafeDebug.Log("lowResBiggerScreen == null");
      }
      else
      {
        SafeDebug.Log("lowResBiggerScreen != null");
      }

      lowResSmallerScreen = lowResSmallerScreenIn;
      lowResBiggerScreen = lowResBiggerScreenIn;
      highResSmallerScreen = highResSmallerScreenIn;
      highResBiggerScreen = highResBiggerScreenIn;
    }



    public static void SetSkins(
        GUISkin lowResSmallerScreenIn,
        GUISkin lowResBiggerScreenIn,
        GUISkin highResSmallerScreenIn,
        GUISkin highResBiggerScreenIn, 
        UnityEngine.UI.CanvasScaler theScaler)
    {
      SetSkins(
        lowResSmallerScreenIn,
        lowResBiggerScreenIn,
        highResSmallerScreenIn,
        highResBiggerScreenIn);

      scaler = theScaler;
    }



    /// <summary>
    /// Returns a new spec and, as side effects, updates currentSkin, scale and prevHeight. Example:
    /// yDpi 160 with height 720 gives the low-res bigger screen and a scale of 160 / 96 ≈ 1.67.
    /// yDpi 326 with height 640 gives the high-res smaller screen and a scale of about 3.4.
    /// </summary>
    private static IGUISpec SpecForScreenSize(int height)
    {
      SafeDebug.Log("SpecForScreenSize(" + height + ")");
      float scaleFactorForConstantPhysicalSize = 96f;
      float scale1 = 1f;
      IGUISpec returnThis;
      float yDpi = 163f;

      // In the editor the DPI is taken as 96, so the scale comes out as exactly 1.
      if (Application.isEditor)
      {
        yDpi = 96f;
      }
      else
      {
        // On a device the vertical DPI is read from Android's DisplayMetrics through the JNI
        // bridge: the current activity, then its window manager, the default display, and finally
        // getMetrics.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
        AndroidJavaObject activity = 
          unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject windowManager = 
          activity.Call<AndroidJavaObject>("getWindowManager");
        AndroidJavaObject display = 
          windowManager.Call<AndroidJavaObject>("getDefaultDisplay");
        display.Call("getMetrics", metrics);
        yDpi = metrics.Get<float>("ydpi");
      }

      SafeDebug.Log("Screen height: " + height + " yDPI: " + yDpi);

      // Retina, Tab S2 check.
      if (yDpi > 180.0f)
      {
        if (height > HighResBigScreenThreshold)
        {
          returnThis = new GUISpecHighResBiggerScreen();
          currentSkin = highResBiggerScreen;
          SafeDebug.Log("Current skin: highResBiggerScreen");
        }
        else
        {
          returnThis = new GUISpecHighResSmallerScreen();
          currentSkin = highResSmallerScreen;
          SafeDebug.Log("Current skin: highResSmallerScreen");
        }
      }
      else
      { 
        if (height > LowResBigScreenThreshold)
        {
          returnThis = new GUISpecLowResBiggerScreen();
          currentSkin = lowResBiggerScreen;
          SafeDebug.Log("Current skin: lowResBiggerScreen");
        }
        else
        {
          returnThis = new GUISpecLowResSmallerScreen();
          currentSkin = lowResSmallerScreen;
          SafeDebug.Log("Current skin: lowResSmallerScreen");
        }
      }
    
      // Don't seem to be getting an accurate result with DisplayMetrics.DensityDpi.
      scaleFactorForConstantPhysicalSize = yDpi;
      // 96 DPI is the reference density, so scale is how many screen pixels one reference-density
      // pixel covers here.
      scale1 = scaleFactorForConstantPhysicalSize / 96f;
      SafeDebug.Log("scaleFactorForConstantPhysicalSize: " + scale1);
      scale = scale1;
      SafeDebug.Log("GUISpec scale was set to: " + scale);

      // Recorded so OnGUI skips reselection until the height changes again.
      prevHeight = height;

      


      if (scaler != null)
      {
        SafeDebug.Log("scaler is non-null.");
      }
      else
      {
        SafeDebug.Log("scaler is null.");
      }
      
      return returnThis;
    }
  }
}
