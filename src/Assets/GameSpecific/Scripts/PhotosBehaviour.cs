using System;
using System.IO;
using UnityEngine;
using DraleVik.ExtensionMethods;

public class PhotosBehaviour
    : MonoBehaviour, IPhotos
{
    private photoPickedDelegate onPhotoPickFinished;
    private photoPickingDelegate onPhotoPickError;
    private photoPickingDelegate onPhotoPickCancelled;

    /// <summary>
    /// Last sanitised path from OnPhotosPickFinished, reported when the finished callback fires.
    /// </summary>
    string photoFilePath = string.Empty;    

    public PhotosBehaviour()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Synchronous JNI call to the current activity, so it works only on Android. The initial 1 is
    /// always overwritten by the call's result.
    /// </summary>
    public int LastScaleFactorUsed()
    {
        int scaleFactorUsed = 1;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        scaleFactorUsed = currentActivity.Call<int>("PhotosLastScaleFactorUsed");
        ZalraDor.SafeDebug.Log("Last scale factor used: " + scaleFactorUsed);
        return scaleFactorUsed;
    }

    public float LastWidthFraction()
    {
        float lastWidthFraction = 1f;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        lastWidthFraction = currentActivity.Call<float>("PhotosLastWidthFraction");
        ZalraDor.SafeDebug.Log("Last width fraction: " + lastWidthFraction);
        return lastWidthFraction;
    }

    void BeginGetLastWidthFraction()
    {
        ZalraDor.SafeDebug.Log("BeginGetLastWidthFraction()");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        float lastWidthFraction = currentActivity.Call<float>("PhotosLastWidthFraction");
        // Reports the path saved just before in OnPhotosPickFinished together with the fraction
        // read from the activity.
        onPhotoPickFinished(photoFilePath, lastWidthFraction);
    }

    public void PickMapPhotoFromRect(Rect origin, photoPickedDelegate finishedCallback, photoPickingDelegate errorCallback, photoPickingDelegate cancelledCallback)
    {
        onPhotoPickFinished = finishedCallback;
        onPhotoPickError = errorCallback;
        onPhotoPickCancelled = cancelledCallback;
        if (UnityEngine.Application.isEditor)
        {
            string resourcePath = "Maps/Dev/TheCellar55sq2048";
            float lastWidthFractionText = 1f;
            Texture2D source = Resources.Load(resourcePath) as Texture2D;
            // The tick count makes each dummy file name distinct, so earlier dummy files are not
            // overwritten.
            string target = Path.Combine(Application.persistentDataPath, "dummyMap" + DateTime.Now.Ticks + ".png");
            source.SaveToPath(target);
            ZalraDor.SafeDebug.Log("Dummy path: " + target);
            onPhotoPickFinished("file://" + target, lastWidthFractionText);
        }
        else
        {
            // Map picks use the device's map size and an all-zero background colour, and may not
            // return a smaller image.
            PickPhoto(origin, DeviceSpec.Current.MapSize, 0, 0, 0, 0, true, false);
        }
    }

    public void PickPortraitPhotoFromRect(Rect origin, photoPickedDelegate finishedCallback, photoPickingDelegate errorCallback, photoPickingDelegate cancelledCallback)
    {
        onPhotoPickFinished = finishedCallback;
        onPhotoPickError = errorCallback;
        onPhotoPickCancelled = cancelledCallback;
        if (UnityEngine.Application.isEditor)
        {
            Texture2D source = Resources.Load("Portraits/ElfMine512x512") as Texture2D;
            string target = Path.Combine(Application.persistentDataPath, "dummyMiniature" + DateTime.Now.Ticks + ".png");
            source.SaveToPath(target);
            ZalraDor.SafeDebug.Log("Dummy path: " + target);
            onPhotoPickFinished("file://" + target, 1f);
        }
        else
        {
            // Portrait picks use the miniature size and a background with every channel at 255,
            // and may return a smaller image.
            PickPhoto(origin, DeviceSpec.Current.MiniaturePortraitSize, 255, 255, 255, 255, true, true);
        }
    }

    private void PickPhoto(Rect origin, int size, int backgroundR, int backgroundG, int backgroundB, int backgroundA, bool canShrinkExactlyToFit, bool canReturnSmaller)
    {
        // Unused assets are unloaded and a collection is forced before the native picker takes
        // over.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        ZalraDor.SafeDebug.LogToUser("PickPhoto Android");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("PhotosShowPickerNew", size, backgroundR, backgroundG, backgroundB, backgroundA, canShrinkExactlyToFit, canReturnSmaller);
    }

    /// <summary>
    /// Parses the fraction with Convert.ToSingle, which uses the current culture. Bad format or
    /// overflow keeps the default 1, and a null string converts to 0. The finished callback is
    /// called in every case.
    /// </summary>
    void OnPhotosGetLastWidthFractionFinished (string lastWidthFractionText)
    {
        ZalraDor.SafeDebug.Log("OnPhotosGetLastWidthFractionFinished with: " + lastWidthFractionText);
        float lastWidthFraction = 1f;
        try
        {
            lastWidthFraction = Convert.ToSingle(lastWidthFractionText);
        }
        catch (FormatException)
        {
            ZalraDor.SafeDebug.LogError("Format exception when converting lastWidthFraction from \"" + lastWidthFractionText + "\".");
        }
        catch (OverflowException)
        {
            ZalraDor.SafeDebug.LogError("Overflow exception when converting lastWidthFraction from \"" + lastWidthFractionText + "\".");
        }
        onPhotoPickFinished(photoFilePath, lastWidthFraction);
    }

    void OnPhotosPickFinished(string filePath)
    {
        ZalraDor.SafeDebug.Log("OnPhotosPickFinished with: '" + filePath + "'");
        // Only the sanitised form is stored. The raw path is what is logged.
        photoFilePath = ZalraDor.FileUtil.SanitisedURL(filePath);
        ZalraDor.SafeDebug.LogToUser("PickPhoto finished with: \"" + filePath + "\".");
        BeginGetLastWidthFraction();
    }

    void OnPhotosPickError(string message)
    {
        ZalraDor.SafeDebug.Log("OnPhotosPickError with: '" + message + "'");
	    ZalraDor.SafeDebug.LogToUser("PickPhoto message: \"" + message + "\".");
        onPhotoPickError(message);
    }
    
    void OnPhotosPickCancelled(string message)
    {
        ZalraDor.SafeDebug.LogToUser("PickPhoto cancelled.");
        onPhotoPickCancelled(message);
    }
}
