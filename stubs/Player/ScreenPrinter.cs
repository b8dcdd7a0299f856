// Stands in for the phone's screen: prints the active uGUI views of the scene (texts, input fields, toggles, buttons and
// what their buttons call) and the IMGUI controls drawn in the last frame, as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public static class ScreenPrinter
    {
        public static string Show(IList<KeyValuePair<string, MonoBehaviour>> views, object root)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("screen " + Screen.width + "x" + Screen.height + ", frame " + Time.frameCount);
            PrintTabletop(sb, root);
            foreach (KeyValuePair<string, MonoBehaviour> view in views)
            {
                MonoBehaviour behaviour = view.Value;
                if (!behaviour || !behaviour.gameObject.activeInHierarchy) continue;
                sb.AppendLine("view " + view.Key + " (" + behaviour.GetType().Name + ")");
                PrintTree(sb, behaviour.transform, "  ");
                // The view's buttons and toggles: the methods they call (call VIEW.METHOD [ARGS]).
                string line = "  buttons:";
                foreach (string call in Calls(behaviour.GetType()).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.Length + call.Length > 110) { sb.AppendLine(line); line = "  buttons:"; }
                    line += " " + call;
                }
                if (line != "  buttons:") sb.AppendLine(line);
            }
            IReadOnlyList<GUIControlRecord> controls = GUI.RecordedControls;
            sb.AppendLine("imgui (" + controls.Count + " controls)");
            foreach (GUIControlRecord c in controls)
                sb.AppendLine("  " + c.Kind + " (" + Number(c.Rect.x) + ", " + Number(c.Rect.y) + ", " + Number(c.Rect.width) + ", " + Number(c.Rect.height) + ") \"" + GUIStyleText(c.Text) + "\""
                    + (c.Kind == "Toggle" ? (c.Value ? " [on]" : " [off]") : string.Empty) + (c.Focused ? " [focused]" : string.Empty));
            return sb.ToString();
        }

        // The 3D table the camera shows: the map and the miniatures of the game's TabletopModel.
        static void PrintTabletop(StringBuilder sb, object root)
        {
            object model = FindObject(root, "TabletopModel");
            if (model == null) return;
            object args = Get(model, "MapArgs");
            string mapName = args != null ? Uri.UnescapeDataString(Convert.ToString(Get(args, "EscapedName") ?? Get(args, "Name"))) : null;
            sb.AppendLine("tabletop map \"" + mapName + "\"" + (args != null ? " (asset " + Get(args, "AssetID") + ", size " + Get(args, "Size") + ")" : string.Empty));
            object fog = Get(model, "FogOfWarTree");
            object regions = fog != null ? Get(fog, "VisibleRegions") : null;
            if (regions != null)
                sb.AppendLine("  fog of war: " + (true.Equals(Get(fog, "AllHidden")) ? "all hidden" : Count(regions, "Areas") + " areas and " + Count(regions, "Positions") + " squares visible"));
            System.Collections.IEnumerable minis = Get(model, "Miniatures") as System.Collections.IEnumerable;
            if (minis == null) return;
            List<string> lines = new List<string>();
            foreach (object mini in minis)
            {
                string line = "  " + TapAt(Get(mini, "Position")) + "miniature \"" + Uri.UnescapeDataString(Convert.ToString(Get(mini, "EscapedLabelText"))) + "\" at " + Get(mini, "Position") + ", size " + Get(mini, "SizeCategory");
                if (true.Equals(Get(mini, "Invisible"))) line += " [invisible]";
                if (true.Equals(Get(mini, "Locked"))) line += " [locked]";
                lines.Add(line);
            }
            sb.AppendLine("  " + lines.Count + " miniatures");
            foreach (string line in lines) sb.AppendLine(line);
        }

        // "tap X Y: " with the screen point (Player coordinates, top-left origin) where the main camera shows a table point.
        static string TapAt(object world)
        {
            if (!(world is Vector3) || Camera.main == null) return string.Empty;
            Vector3 p = Camera.main.WorldToScreenPoint((Vector3)world);
            if (p.z <= 0f) return "behind the camera: ";
            return "tap " + Math.Round(p.x).ToString(CultureInfo.InvariantCulture) + " " + Math.Round(Screen.height - p.y).ToString(CultureInfo.InvariantCulture) + ": ";
        }

        static int Count(object o, string field)
        {
            System.Collections.ICollection list = o.GetType().GetField(field)?.GetValue(o) as System.Collections.ICollection;
            return list != null ? list.Count : 0;
        }

        static object Get(object o, string property)
        {
            PropertyInfo p = o.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
            if (p == null) return null;
            try { return p.GetValue(o, null); }
            catch (TargetInvocationException) { return null; }
        }

        // The first object of the named type reachable through the fields of o (breadth first, up to depth).
        public static object FindObject(object o, string typeName, int depth = 4)
        {
            HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            List<object> level = new List<object> { o };
            for (int d = 0; d <= depth && level.Count > 0; d++)
            {
                List<object> next = new List<object>();
                foreach (object item in level)
                {
                    if (item == null || !seen.Add(item)) continue;
                    if (item.GetType().Name == typeName) return item;
                    if (item is string || item.GetType().IsPrimitive || item is UnityEngine.Object && d > 0) continue;
                    for (Type t = item.GetType(); t != null && t.Assembly == o.GetType().Assembly; t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.FieldType.IsValueType) next.Add(f.GetValue(item));
                }
                level = next;
            }
            return null;
        }

        static void PrintTree(StringBuilder sb, Transform t, string indent)
        {
            foreach (Transform child in Children(t))
            {
                GameObject go = child.gameObject;
                if (!go.activeInHierarchy) continue;
                string line = Describe(go);
                if (line != null) sb.AppendLine(indent + line);
                PrintTree(sb, child, line != null ? indent + "  " : indent);
            }
        }

        static IEnumerable<Transform> Children(Transform t)
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i));
            return list;
        }

        static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            InputField input = go.GetComponent<InputField>();
            if (input != null) parts.Add("input \"" + input.text + "\"");
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) parts.Add("toggle " + (toggle.isOn ? "[on]" : "[off]"));
            Button button = go.GetComponent<Button>();
            if (button != null) parts.Add("button");
            Text text = go.GetComponent<Text>();
            if (text != null) parts.Add("text \"" + GUIStyleText(text.text) + "\"");
            foreach (Component c in go.GetComponents<Component>())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.GetType().Assembly == typeof(MonoBehaviour).Assembly) continue;
                string calls = Calls(mb.GetType());
                parts.Add(mb.GetType().Name + (calls.Length > 0 ? " calls: " + calls : string.Empty));
            }
            if (parts.Count == 0) return null;
            return go.name + ": " + string.Join(", ", parts);
        }

        static string Number(float f)
        {
            return Math.Round(f, 1).ToString(CultureInfo.InvariantCulture);
        }

        // Line breaks as \n, and the icon font's private-use glyphs as \uXXXX.
        static string GUIStyleText(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s ?? string.Empty)
            {
                if (ch == '\n') sb.Append("\\n");
                else if (ch >= '\uE000' && ch <= '\uF8FF' || char.IsControl(ch)) sb.Append("\\u" + ((int)ch).ToString("X4"));
                else sb.Append(ch);
            }
            return sb.ToString();
        }

        static readonly HashSet<string> EngineMessages = new HashSet<string> { "OnGUI", "OnEnable", "OnDisable", "OnDestroy", "OnApplicationFocus", "OnApplicationPause", "OnApplicationQuit", "OnLevelWasLoaded", "OnPhotonSerializeView" };

        // The public methods a uGUI button, toggle or input field in the scene calls (On...Pressed / Changed / ...).
        public static string Calls(Type type)
        {
            List<string> names = new List<string>();
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly || m.IsSpecialName || m.ReturnType != typeof(void)) continue;
                if (!m.Name.StartsWith("On", StringComparison.Ordinal) || EngineMessages.Contains(m.Name)) continue;
                ParameterInfo[] ps = m.GetParameters();
                bool simple = true;
                List<string> types = new List<string>();
                foreach (ParameterInfo p in ps)
                {
                    if (!PlayerHost.CanConvert(p.ParameterType)) simple = false;
                    types.Add(p.ParameterType.Name.ToLowerInvariant() == "boolean" ? "bool" : p.ParameterType.Name);
                }
                if (!simple) continue;
                string sig = m.Name + (ps.Length > 0 ? "(" + string.Join(",", types) + ")" : string.Empty);
                if (!names.Contains(sig)) names.Add(sig);
            }
            names.Sort(StringComparer.Ordinal);
            return string.Join(" ", names);
        }
    }
}
