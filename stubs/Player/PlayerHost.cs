// Stands in for the Unity player host: starts a scene (MyGUIBehaviour's, or iOS64BitBugMainBehaviour's), runs the
// engine's frames and turns the user's typed commands into input, uGUI calls and frames. The console program and the
// tests drive the game through this one class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public sealed class PlayerHost
    {
        // Game time and real time run after the input queue is empty, so the game answers what the input did and a screen
        // it opened has finished its transition: 0.2 s of game time for the IMGUI screens (GUIView.TransitionDuration),
        // 0.2 s of real time for the uGUI views (ViewBehaviour.AnimationPeriod).
        public static double SettleSeconds = 0.3;
        // Start-up runs frames until the first screen is up, at most this many (and StartSeconds of real time).
        public static int StartFrameLimit = 3000;
        public static double StartSeconds = 60;

        public const string StartCompleteMessage = "All stages of Start() are now complete.";
        public const string RevealGridsCompleteMessage = "Reveal grids complete.";

        readonly List<string> log = new List<string>();
        readonly object logLock = new object();
        int lastRunLogStart;
        SceneBuilder builder;
        Application.LogCallback logListener;

        PlayerHost() { }

        public string Scene { get; private set; }
        public MonoBehaviour Root { get; private set; }
        public bool Quitted { get; private set; }

        // Every line the engine logged since the start (Debug.Log*, exceptions).
        public IReadOnlyList<string> Log { get { lock (logLock) return log.ToArray(); } }
        // The lines logged during the last Run.
        public string LastLog
        {
            get { lock (logLock) return string.Join("\n", log.GetRange(lastRunLogStart, log.Count - lastRunLogStart)); }
        }

        // Resets the engine and the stand-ins, builds the scene ("ios64bitbug", or null for the game's) and runs frames
        // until its start is complete.
        public static PlayerHost Start(string scene = null)
        {
            ResetEngine();
            PlayerHost host = new PlayerHost();
            host.Scene = string.IsNullOrEmpty(scene) ? "main" : scene.ToLowerInvariant();
            host.logListener = host.OnLog;
            Application.logMessageReceived += host.logListener;
            host.builder = new SceneBuilder(GameAssembly());
            if (host.Scene == "ios64bitbug") host.Root = host.builder.BuildIOS64BitBug();
            else if (host.Scene == "main") host.Root = host.builder.BuildMain();
            else throw new ArgumentException("unknown scene: " + scene + " (known: main, ios64bitbug)");
            host.RunUntilStarted();
            return host;
        }

        // Clears the engine's and the stand-ins' static state (objects, time, input, prefs cache, billing).
        public static void ResetEngine()
        {
            PhotonNetwork.Disconnect();
            PlayerLoop.Reset();
            Unibiller.StandInReset();
        }

        static Assembly GameAssembly()
        {
            return typeof(ViewBehaviour).Assembly;
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            lock (logLock) log.Add(type == LogType.Log ? condition : type + ": " + condition);
        }

        bool Logged(string message)
        {
            lock (logLock)
                foreach (string line in log)
                    if (line.Contains(message)) return true;
            return false;
        }

        // The main scene is up when MyGUIBehaviour has its first view controller (the line it logs then goes through
        // SafeDebug.Log); the iOS scene when the reveal is complete.
        public bool Started
        {
            get
            {
                if (Scene == "ios64bitbug") return Logged(RevealGridsCompleteMessage);
                if (Logged(StartCompleteMessage)) return true;
                FieldInfo vc = Root.GetType().GetField("viewController", BindingFlags.Instance | BindingFlags.NonPublic);
                return vc != null && vc.GetValue(Root) != null;
            }
        }

        void RunUntilStarted()
        {
            Stopwatch watch = Stopwatch.StartNew();
            int frames = 0;
            Func<Func<bool>, bool> runUntil = done =>
            {
                while (!done() && frames < StartFrameLimit && watch.Elapsed.TotalSeconds < StartSeconds)
                {
                    PlayerLoop.RunFrame();
                    frames++;
                    if (frames > 30) Thread.Sleep(2);
                }
                return done();
            };
            if (!runUntil(() => Started)) Console.Error.WriteLine("player: the " + Scene + " scene did not finish starting in " + frames + " frames");
            else if (Scene == "main")
            {
                // SceneManager.Load() restores the saved table on the tabletop queue after Start(): the table is on the
                // screen when the queue reaches an action queued behind it.
                bool restored = false;
                ((TabletopQueue)ScreenPrinter.FindObject(Root, "TabletopQueue")).Enqueue((ITabletopController tc, Action onComplete) => { restored = true; onComplete(); });
                if (!runUntil(() => restored)) Console.Error.WriteLine("player: the saved table was not restored in " + frames + " frames");
            }
            Settle();
        }

        // ---- running ----
        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) PlayerLoop.RunFrame();
        }

        // Runs frames until the queued input is used up, then until SettleSeconds of both game time and real time have passed.
        public void Settle()
        {
            int guard = 0;
            while (Input.PendingSteps > 0 && guard++ < 10000) PlayerLoop.RunFrame();
            Stopwatch watch = Stopwatch.StartNew();
            for (int i = 0; i < SettleSeconds / PlayerLoop.FrameSeconds || watch.Elapsed.TotalSeconds < SettleSeconds; i++)
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(10);
            }
        }

        // Runs frames for that much real time (so HTTP answers and the relay's messages come back).
        public void Wait(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(10);
            }
        }

        // Focus loss then quit, like a phone closing the app (the game saves its scene), and a last frame.
        public void Quit()
        {
            if (Quitted) return;
            Quitted = true;
            PlayerLoop.SendApplicationFocus(false);
            PlayerLoop.SendApplicationQuit();
            PlayerLoop.RunFrame();
            Application.logMessageReceived -= logListener;
        }

        // ---- scene look-up ----
        // The first live behaviour of type T in the scene.
        public T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The views of the scene: the root's public fields that hold behaviours (in field order).
        public IList<KeyValuePair<string, MonoBehaviour>> Views()
        {
            List<KeyValuePair<string, MonoBehaviour>> result = new List<KeyValuePair<string, MonoBehaviour>>();
            foreach (FieldInfo f in Root.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                MonoBehaviour mb = f.GetValue(Root) as MonoBehaviour;
                if (mb != null && IsView(mb)) result.Add(new KeyValuePair<string, MonoBehaviour>(f.Name, mb));
            }
            return result;
        }

        static bool IsView(MonoBehaviour mb)
        {
            for (Type t = mb.GetType(); t != null; t = t.BaseType)
                if (t.Name == "ViewBehaviour") return true;
            return false;
        }

        // A view by the root's field name (ViewTabletop) or type name (ViewTabletopBehaviour), else any live behaviour
        // of that type name (Type or Type[i] for the i-th one).
        public MonoBehaviour FindBehaviour(string name)
        {
            foreach (FieldInfo f in Root.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                MonoBehaviour mb = f.GetValue(Root) as MonoBehaviour;
                if (mb != null && (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(mb.GetType().Name, name, StringComparison.OrdinalIgnoreCase)))
                    return mb;
            }
            int index = 0;
            int bracket = name.IndexOf('[');
            if (bracket > 0 && name.EndsWith("]"))
            {
                index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2), CultureInfo.InvariantCulture);
                name = name.Substring(0, bracket);
            }
            int seen = 0;
            foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!string.Equals(mb.GetType().Name, name, StringComparison.OrdinalIgnoreCase) || !mb.gameObject.activeInHierarchy) continue;
                if (seen++ == index) return mb;
            }
            return null;
        }

        // ---- commands ----
        // Runs one command line and returns what it printed.
        public string Run(string commandLine)
        {
            lock (logLock) lastRunLogStart = log.Count;
            string line = (commandLine ?? string.Empty).Trim();
            if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            try
            {
                string output = Dispatch(verb, rest);
                return output;
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message + "\n";
            }
        }

        string Dispatch(string verb, string rest)
        {
            string[] a = rest.Length == 0 ? new string[0] : rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "show":
                    return ScreenPrinter.Show(Views(), Root);
                case "tap":
                    Need(a, 2, "tap X Y");
                    Input.QueueTap(F(a[0]), F(a[1]));
                    Settle();
                    return string.Empty;
                case "click":
                    return Click(rest);
                case "hold":
                    Need(a, 3, "hold X Y SECONDS");
                    Input.QueueButton(0, true, F(a[0]), F(a[1]));
                    for (int i = 0; i < F(a[2]) / PlayerLoop.FrameSeconds; i++) Input.QueueIdle();
                    Input.QueueButton(0, false, F(a[0]), F(a[1]));
                    Settle();
                    return string.Empty;
                case "drag":
                case "rdrag":
                    Need(a, 4, verb + " X1 Y1 X2 Y2");
                    Input.QueueDrag(F(a[0]), F(a[1]), F(a[2]), F(a[3]), verb == "drag" ? 0 : 1);
                    Settle();
                    return string.Empty;
                case "scroll":
                    Need(a, 1, "scroll D");
                    Input.QueueScroll(F(a[0]));
                    Settle();
                    return string.Empty;
                case "key":
                    Need(a, 1, "key NAME");
                    Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), a[0], true));
                    Settle();
                    return string.Empty;
                case "type":
                    Input.QueueText(rest);
                    Settle();
                    return string.Empty;
                case "photo":
                    Need(a, 1, "photo FILE");
                    if (!File.Exists(rest)) return "error: no such file: " + rest + "\n";
                    UnityEngine.Device.NextPhoto = Path.GetFullPath(rest);
                    return string.Empty;
                case "frames":
                    Need(a, 1, "frames N");
                    RunFrames(int.Parse(a[0], CultureInfo.InvariantCulture));
                    return string.Empty;
                case "wait":
                    Need(a, 1, "wait SECONDS");
                    Wait(double.Parse(a[0], CultureInfo.InvariantCulture));
                    return string.Empty;
                case "call":
                    return Call(rest);
                case "set":
                    return Set(rest);
                case "quit":
                    Quit();
                    return string.Empty;
                default:
                    return "error: unknown command '" + verb + "' (show, tap, hold, click, call, set, type, drag, rdrag, scroll, key, photo, frames, wait, quit)\n";
            }
        }

        static void Need(string[] args, int count, string usage)
        {
            if (args.Length < count) throw new ArgumentException("usage: " + usage);
        }

        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // Taps the centre of the IMGUI control of the last frame that shows the text (exact, else ignoring case, else containing it).
        string Click(string text)
        {
            GUIControlRecord found = null;
            IReadOnlyList<GUIControlRecord> controls = GUI.RecordedControls;
            foreach (Func<GUIControlRecord, bool> match in new Func<GUIControlRecord, bool>[]
            {
                c => c.Text == text,
                c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase),
                c => c.Text != null && c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0,
            })
            {
                // Prefer the controls one can press.
                for (int pass = 0; pass < 2 && found == null; pass++)
                    for (int i = controls.Count - 1; i >= 0 && found == null; i--)
                        if ((pass == 1 || controls[i].Kind == "Button" || controls[i].Kind == "Toggle" || controls[i].Kind == "TextField") && match(controls[i]))
                            found = controls[i];
                if (found != null) break;
            }
            if (found == null) return "error: no IMGUI control shows \"" + text + "\"\n";
            float x = found.Rect.x + found.Rect.width / 2f;
            float y = found.Rect.y + found.Rect.height / 2f;
            Input.QueueTap(x, y);
            Settle();
            return "tapped " + found.Kind + " \"" + found.Text + "\" at " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + "\n";
        }

        // call VIEW.METHOD [ARGS]: what a uGUI button or toggle of the view calls.
        string Call(string rest)
        {
            int space = rest.IndexOf(' ');
            string target = space < 0 ? rest : rest.Substring(0, space);
            string argText = space < 0 ? string.Empty : rest.Substring(space + 1).Trim();
            int dot = target.LastIndexOf('.');
            if (dot <= 0) throw new ArgumentException("usage: call VIEW.METHOD [ARGS]");
            MonoBehaviour mb = FindBehaviour(target.Substring(0, dot));
            if (mb == null) return "error: no view or behaviour " + target.Substring(0, dot) + "\n";
            string methodName = target.Substring(dot + 1);
            string[] args = argText.Length == 0 ? new string[0] : argText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            MethodInfo method = null;
            object[] values = null;
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase)) continue;
                ParameterInfo[] ps = m.GetParameters();
                string[] given = args;
                // One string parameter takes the whole rest of the line.
                if (ps.Length == 1 && ps[0].ParameterType == typeof(string) && argText.Length > 0) given = new[] { argText };
                if (ps.Length != given.Length) continue;
                object[] converted = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++) ok = TryConvert(given[i], ps[i].ParameterType, out converted[i]);
                if (!ok) continue;
                method = m;
                values = converted;
                break;
            }
            if (method == null) return "error: " + mb.GetType().Name + " has no public method " + methodName + " taking " + args.Length + " argument(s) of those types\n";
            object result = method.Invoke(mb, values);
            Settle();
            return method.ReturnType == typeof(void) ? string.Empty : Convert.ToString(result, CultureInfo.InvariantCulture) + "\n";
        }

        // set VIEW.FIELD VALUE: types into an InputField (its events fire, and editing ends) or sets a Toggle.
        string Set(string rest)
        {
            int space = rest.IndexOf(' ');
            string target = space < 0 ? rest : rest.Substring(0, space);
            string value = space < 0 ? string.Empty : rest.Substring(space + 1);
            int dot = target.LastIndexOf('.');
            if (dot <= 0) throw new ArgumentException("usage: set VIEW.FIELD VALUE");
            MonoBehaviour mb = FindBehaviour(target.Substring(0, dot));
            if (mb == null) return "error: no view or behaviour " + target.Substring(0, dot) + "\n";
            string fieldName = target.Substring(dot + 1);
            FieldInfo field = mb.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            object holder = field != null ? field.GetValue(mb) : null;
            if (holder == null)
            {
                // A control inside the view, by its object's name.
                Transform t = FindChild(mb.transform, fieldName);
                if (t != null) holder = (object)t.GetComponent<InputField>() ?? t.GetComponent<Toggle>();
            }
            InputField input = holder as InputField;
            Toggle toggle = holder as Toggle;
            if (input != null)
            {
                input.text = value;
                input.onEndEdit.Invoke(input.text);
            }
            else if (toggle != null)
            {
                object on;
                if (!TryConvert(value.Trim(), typeof(bool), out on)) return "error: a toggle takes on/off, true/false or 1/0\n";
                toggle.isOn = (bool)on;
            }
            else
            {
                Text text = holder as Text;
                if (text == null) return "error: " + target + " is not an InputField or a Toggle\n";
                text.text = value;
            }
            Settle();
            return string.Empty;
        }

        static Transform FindChild(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)) return c;
                Transform deeper = FindChild(c, name);
                if (deeper != null) return deeper;
            }
            return null;
        }

        // ---- argument conversion ----
        public static bool CanConvert(Type type)
        {
            return type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(long) || type == typeof(float)
                || type == typeof(double) || type.IsEnum || type == typeof(Guid) || type == typeof(Vector2) || type == typeof(Vector3);
        }

        static bool TryConvert(string s, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = s;
                else if (type == typeof(bool))
                {
                    string l = s.ToLowerInvariant();
                    if (l == "true" || l == "on" || l == "1" || l == "yes") value = true;
                    else if (l == "false" || l == "off" || l == "0" || l == "no") value = false;
                    else return false;
                }
                else if (type == typeof(int)) value = int.Parse(s, CultureInfo.InvariantCulture);
                else if (type == typeof(long)) value = long.Parse(s, CultureInfo.InvariantCulture);
                else if (type == typeof(float)) value = float.Parse(s, CultureInfo.InvariantCulture);
                else if (type == typeof(double)) value = double.Parse(s, CultureInfo.InvariantCulture);
                else if (type.IsEnum) value = Enum.Parse(type, s, true);
                else if (type == typeof(Guid)) value = Guid.Parse(s);
                else if (type == typeof(Vector2) || type == typeof(Vector3))
                {
                    string[] p = s.Split(',');
                    float x = float.Parse(p[0], CultureInfo.InvariantCulture), y = float.Parse(p[1], CultureInfo.InvariantCulture);
                    value = type == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y, p.Length > 2 ? float.Parse(p[2], CultureInfo.InvariantCulture) : 0f);
                }
                else return false;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
            catch (IndexOutOfRangeException) { return false; }
        }
    }
}
