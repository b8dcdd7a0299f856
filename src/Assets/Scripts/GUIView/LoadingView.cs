/*
 * Shows a full-screen splash texture loaded from Resources. It uses the 2048 version when the
 * device spec asks for medium-sized textures and the 1024 version otherwise.
 */
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class LoadingView : GUIView
{
    private Texture2D splash;

    public LoadingView()
    {
        ZalraDor.SafeDebug.Log("LoadingView()");

        string imageName = "DenWithLogoMultiAspect1024x1024";
        if (DeviceSpec.Current.UseMediumSizedTextures == true)
        {
            imageName = "DenWithLogoMultiAspect2048x2048";
        }

        splash = Resources.Load<Texture2D>("Splash/" + imageName);
    }

    public override void OnGUI()
    {
        // splash screen in centre
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // ScaleAndCrop fills the whole screen and keeps the aspect ratio, cropping whatever
        // overflows.
        GUI.DrawTexture(rect, splash, ScaleMode.ScaleAndCrop);
    }
}
