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
        public static string Show(IList<KeyValuePair<string, MonoBehaviour>> views)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("screen " + Screen.width + "x" + Screen.height + ", frame " + Time.frameCount);
            foreach (KeyValuePair<string, MonoBehaviour> view in views)
            {
                MonoBehaviour behaviour = view.Value;
                if (!behaviour || !behaviour.gameObject.activeInHierarchy) continue;
                sb.AppendLine("view " + view.Key + " (" + behaviour.GetType().Name + ")");
                PrintTree(sb, behaviour.transform, "  ");
                string calls = Calls(behaviour.GetType());
                if (calls.Length > 0) sb.AppendLine("  calls: " + calls);
            }
            IReadOnlyList<GUIControlRecord> controls = GUI.RecordedControls;
            sb.AppendLine("imgui (" + controls.Count + " controls)");
            foreach (GUIControlRecord c in controls)
                sb.AppendLine("  " + c);
            return sb.ToString();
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

        static string GUIStyleText(string s)
        {
            return (s ?? string.Empty).Replace("\n", "\\n");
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
