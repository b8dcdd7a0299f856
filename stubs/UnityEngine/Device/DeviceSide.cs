// Stand-in for the Android device side that the game reaches through AndroidJavaObject: the Unity player activity (photo picker, package info, window metrics, move to back), android.util.DisplayMetrics, the game's analytics class and its Google sign-in bridge; answers come back in a later frame by SendMessage, like UnitySendMessage.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    // What the start program (or a test) sets and reads on the phone.
    public static class Device
    {
        // The picture file the photo picker returns next (consumed by the pick); null or empty: the user cancels.
        public static string NextPhoto { get; set; }
        // The installed package.
        public static string PackageName { get; set; } = "com.veltanor.threedvirtualtabletop";
        public static string VersionName { get; set; } = "2.0";

        internal static void MoveToBack()
        {
            Debug.Log("Device: the app moved to the background.");
            DeviceFrameHook.Post(() => { PlayerLoop.SendApplicationFocus(false); PlayerLoop.SendApplicationPause(true); });
        }

        // Engine reset (tests): forgets the device state and pending answers.
        internal static void ResetState()
        {
            NextPhoto = null;
            JavaClasses.ResetState();
            DeviceFrameHook.ResetState();
        }
    }

    // One Java object of the device: its fields and the methods it answers.
    internal class JavaStandIn
    {
        internal readonly string ClassName;
        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        internal JavaStandIn(string className) { ClassName = className; }

        internal virtual bool TryCall(string method, object[] args, out object result) { result = null; return false; }

        protected static T Arg<T>(object[] args, int i, T fallback)
        {
            if (args == null || i >= args.Length || args[i] == null) return fallback;
            try { return (T)System.Convert.ChangeType(args[i], typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { return fallback; }
        }
    }

    internal static class JavaClasses
    {
        internal const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        internal const string DisplayMetrics = "android.util.DisplayMetrics";
        internal const string Analytics = "com.veltanor.threedvirtualtabletop.exported.Analytics";
        internal const string GoogleSignIn = "com.veltanor.threedvirtualtabletop.exported.GoogleSignIn";

        static UnityPlayerActivity s_Activity;
        static AnalyticsStandIn s_Analytics;

        internal static JavaStandIn New(string className, object[] args)
        {
            // Only DisplayMetrics can be created. On Android any class the runtime has could be
            // built, while here other names give an empty object whose calls all go to Unknown.
            if (className == DisplayMetrics) return new JavaStandIn(DisplayMetrics);
            Unknown(className, "<init>");
            return new JavaStandIn(className);
        }

        internal static bool TryGetStatic(string className, string field, out object value)
        {
            value = null;
            if (className == UnityPlayer && field == "currentActivity")
            {
                if (s_Activity == null) s_Activity = new UnityPlayerActivity();
                value = s_Activity;
                return true;
            }
            return false;
        }

        internal static bool TryCallStatic(string className, string method, object[] args, out object result)
        {
            result = null;
            if (className == Analytics && method == "getInstance")
            {
                if (s_Analytics == null) s_Analytics = new AnalyticsStandIn();
                result = s_Analytics;
                return true;
            }
            if (className == GoogleSignIn) return GoogleSignInStandIn.TryCall(method, args);
            return false;
        }

        internal static void Unknown(string className, string member)
        {
            Debug.Log("AndroidJava: no device stand-in for " + className + "." + member + "; default answer.");
        }

        internal static void ResetState()
        {
            s_Activity = null;
            s_Analytics = null;
            GoogleSignInStandIn.ResetState();
        }
    }

    // com.unity3d.player.UnityPlayerActivity with the game's photo picker added to it.
    internal sealed class UnityPlayerActivity : JavaStandIn
    {
        float m_LastWidthFraction = 1f;
        int m_LastScaleFactor = 1;

        internal UnityPlayerActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

        internal override bool TryCall(string method, object[] args, out object result)
        {
            result = null;
            switch (method)
            {
                case "PhotosShowPickerNew":
                    PickPhoto(Arg(args, 0, 512), Arg(args, 1, 0), Arg(args, 2, 0), Arg(args, 3, 0), Arg(args, 4, 0));
                    return true;
                case "PhotosLastWidthFraction": result = m_LastWidthFraction; return true;
                case "PhotosLastScaleFactorUsed": result = m_LastScaleFactor; return true;
                case "moveUnityAppToBack": Device.MoveToBack(); return true;
                case "getPackageName": result = Device.PackageName; return true;
                case "getPackageManager": result = new PackageManagerStandIn(); return true;
                case "getWindowManager": result = new WindowManagerStandIn(); return true;
            }
            return false;
        }

        // The picture is scaled to fit a size x size square on the given background (as the phone's picker does), saved as
        // PNG in the data folder, and its path sent to the behaviour that handles OnPhotosPickFinished, in a later frame.
        void PickPhoto(int size, int r, int g, int b, int a)
        {
            string source = Device.NextPhoto;
            Device.NextPhoto = null;
            if (string.IsNullOrEmpty(source))
            {
                Answer("OnPhotosPickCancelled", "");
                return;
            }
            Texture2D picture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            bool loaded;
            try { loaded = File.Exists(source) && picture.LoadImage(File.ReadAllBytes(source)); }
            catch (Exception) { loaded = false; }
            if (!loaded)
            {
                Answer("OnPhotosPickError", "Could not read the picture " + source);
                return;
            }
            size = Math.Max(1, size);
            int w = picture.width, h = picture.height;
            int sample = 1;
            while (Math.Max(w, h) / (sample * 2) >= size) sample *= 2;
            float scale = Math.Min(1f, Math.Min((float)size / w, (float)size / h));
            int sw = Math.Max(1, (int)Math.Round(w * scale)), sh = Math.Max(1, (int)Math.Round(h * scale));
            int x0 = (size - sw) / 2, y0 = (size - sh) / 2;
            Color32 background = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
            Color32[] pixels = new Color32[size * size];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = background;
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++)
                    pixels[(y0 + y) * size + x0 + x] = picture.GetPixelBilinear((x + 0.5f) / sw, (y + 0.5f) / sh);
            Texture2D result = new Texture2D(size, size, TextureFormat.RGBA32, false);
            result.SetPixels32(pixels);
            string target = Path.Combine(Application.persistentDataPath, "photo" + DateTime.Now.Ticks + ".png");
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(target, result.EncodeToPNG());
            }
            catch (Exception e)
            {
                Answer("OnPhotosPickError", e.Message);
                return;
            }
            m_LastWidthFraction = (float)sw / size;
            m_LastScaleFactor = sample;
            Answer("OnPhotosPickFinished", target);
        }

        // Like UnitySendMessage to the picker's GameObject: the active behaviour that has the method gets it.
        static void Answer(string method, string value)
        {
            // UnitySendMessage targets a GameObject by its name. Here the target is the first
            // active and enabled behaviour for which PlayerLoop.FindMessage finds the method, and
            // only that behaviour's GameObject receives the message.
            DeviceFrameHook.Post(() =>
            {
                foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                    if (mb.isActiveAndEnabled && PlayerLoop.FindMessage(mb.GetType(), method, 1) != null)
                    {
                        mb.gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
                        return;
                    }
                Debug.Log("Device: no behaviour receives " + method + ".");
            });
        }
    }

    internal sealed class PackageManagerStandIn : JavaStandIn
    {
        internal PackageManagerStandIn() : base("android.content.pm.PackageManager") { }

        internal override bool TryCall(string method, object[] args, out object result)
        {
            result = null;
            if (method != "getPackageInfo") return false;
            // Any package name gets an info object carrying this app's version name and only the
            // packageName and versionName fields. Android's getPackageInfo throws
            // NameNotFoundException for a package that is not installed and fills many more
            // fields.
            JavaStandIn info = new JavaStandIn("android.content.pm.PackageInfo");
            info.Fields["packageName"] = Arg(args, 0, Device.PackageName);
            info.Fields["versionName"] = Device.VersionName;
            result = info;
            return true;
        }
    }

    internal sealed class WindowManagerStandIn : JavaStandIn
    {
        internal WindowManagerStandIn() : base("android.view.WindowManager") { }

        internal override bool TryCall(string method, object[] args, out object result)
        {
            result = null;
            if (method != "getDefaultDisplay") return false;
            result = new DisplayStandIn();
            return true;
        }
    }

    // android.view.Display: getMetrics fills a DisplayMetrics from the screen settings.
    internal sealed class DisplayStandIn : JavaStandIn
    {
        internal DisplayStandIn() : base("android.view.Display") { }

        internal override bool TryCall(string method, object[] args, out object result)
        {
            result = null;
            if (method != "getMetrics") return false;
            JavaStandIn metrics = args.Length > 0 ? args[0] as JavaStandIn : null;
            if (metrics != null)
            {
                float dpi = Screen.dpi;
                metrics.Fields["widthPixels"] = Screen.width;
                metrics.Fields["heightPixels"] = Screen.height;
                metrics.Fields["xdpi"] = dpi;
                metrics.Fields["ydpi"] = dpi;
                metrics.Fields["densityDpi"] = (int)dpi;
                metrics.Fields["density"] = dpi / 160f;
                // Equal to density, as with a font scale of 1. Android multiplies density by the
                // user's font scale.
                metrics.Fields["scaledDensity"] = dpi / 160f;
            }
            return true;
        }
    }

    // The game's analytics class: every call is written to the log.
    internal sealed class AnalyticsStandIn : JavaStandIn
    {
        internal AnalyticsStandIn() : base(JavaClasses.Analytics) { }

        internal override bool TryCall(string method, object[] args, out object result)
        {
            result = null;
            switch (method)
            {
                case "startSession": case "endSession": case "logError": case "logException": case "logEvent": case "logScreen":
                    Debug.Log("Analytics: " + method + "(" + string.Join(", ", Array.ConvertAll(args, x => x == null ? "null" : x.ToString())) + ")");
                    return true;
            }
            return false;
        }
    }

    // The game's Google sign-in bridge: asks the sign-in stand-in for an access token and answers the named GameObject.
    internal static class GoogleSignInStandIn
    {
        static readonly HttpClient s_Client = new HttpClient();
        static int s_Generation;

        internal static bool TryCall(string method, object[] args)
        {
            switch (method)
            {
                case "SignIn":
                    SignIn(args.Length > 0 && args[0] != null ? args[0].ToString() : "");
                    return true;
                case "SignOut":
                    s_Generation++;   // forgets the signed-in account and any sign-in under way
                    return true;
            }
            return false;
        }

        static void SignIn(string gameObjectName)
        {
            int generation = ++s_Generation;
            DeviceFrameHook.Ensure();
            string url = StandInSettings.SignInUrl + "/signin/google";
            Task.Run(async () =>
            {
                string method, value;
                try
                {
                    using (HttpResponseMessage response = await s_Client.PostAsync(url, new ByteArrayContent(new byte[0])))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            method = "OnGoogleSignInSucceeded";
                            value = JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString();
                        }
                        else
                        {
                            method = "OnGoogleSignInFailed";
                            value = "Sign-in refused: " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    method = "OnGoogleSignInFailed";
                    value = "Sign-in failed: " + e.Message;
                }
                DeviceFrameHook.PostFromWorker(() =>
                {
                    if (generation != s_Generation) return;
                    GameObject target = GameObject.Find(gameObjectName);
                    if (target == null) { Debug.Log("Device: no GameObject " + gameObjectName + " for " + method + "."); return; }
                    target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
                });
            });
        }

        internal static void ResetState() { s_Generation++; }
    }

    // A hidden GameObject whose Update delivers the device's answers on the main thread, each in a frame after the one that queued it.
    internal sealed class DeviceFrameHook : MonoBehaviour
    {
        struct Pending { public int Frame; public Action Action; }

        static readonly ConcurrentQueue<Pending> s_Queue = new ConcurrentQueue<Pending>();
        static DeviceFrameHook s_Hook;

        // Call on the main thread before work that answers from another thread.
        internal static void Ensure()
        {
            if (s_Hook != null) return;
            GameObject go = new GameObject("DeviceStandIn");
            DontDestroyOnLoad(go);
            s_Hook = go.AddComponent<DeviceFrameHook>();
        }

        // From the main thread.
        internal static void Post(Action action)
        {
            Ensure();
            PostFromWorker(action);
        }

        // From any thread, once Ensure has run.
        internal static void PostFromWorker(Action action)
        {
            s_Queue.Enqueue(new Pending { Frame = Time.frameCount, Action = action });
        }

        void Update()
        {
            int n = s_Queue.Count;
            for (int i = 0; i < n; i++)
            {
                Pending p;
                if (!s_Queue.TryPeek(out p) || p.Frame >= Time.frameCount) break;
                s_Queue.TryDequeue(out p);
                try { p.Action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetState()
        {
            Pending p;
            while (s_Queue.TryDequeue(out p)) { }
            s_Hook = null;
        }
    }
}
