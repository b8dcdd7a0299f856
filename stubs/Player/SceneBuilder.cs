// Stands in for the Unity scene: builds the GameObjects the scene would hold for a root behaviour (MyGUIBehaviour or
// iOS64BitBugMainBehaviour) and fills the public fields that the scene's inspector would fill, by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public sealed class SceneBuilder
    {
        const int MaxDepth = 5;

        // Templates and prefabs: the components the code looks up on their copies (by type name in the game's assembly).
        static readonly Dictionary<string, string[]> TemplateComponents = new Dictionary<string, string[]>
        {
            { "MapTotallingRectTemplate", new[] { "MapTotallingRectBehaviour" } },   // ModelFactory.CreateMapTotallingRect
            { "MapCombiningRectTemplate", new[] { "MapCombiningRectBehaviour" } },
            { "MiniaturePrefab", new[] { "MiniatureBehaviour" } },                    // MiniatureReactor: GetComponentInChildren<MiniatureBehaviour>
            { "LabelTemplate", new[] { "ZalraDor.LabelBehaviour" } },                 // LabelDisplayerBehaviour: GetComponent<LabelBehaviour>
            { "NotificationTemplate", new[] { "NotificationBehaviour" } },            // NotificationController: GetComponent<NotificationBehaviour>
            { "ScenariosItemTemplate", new[] { "ZalraDor.ThumbnailListItemWithTextBehaviour" } }, // ThumbnailList: GetComponent<ThumbnailListItemBehaviour>
        };

        // Prefab assets: not in the scene (kept under an inactive holder, so they get no messages), copied by Instantiate.
        static readonly HashSet<string> PrefabFields = new HashSet<string> { "MapTotallingRectTemplate", "MapCombiningRectTemplate", "MiniaturePrefab", "LabelTemplate" };

        // Objects that the code finds by name (GameObject.Find) inside a view.
        static readonly Dictionary<string, string[]> NamedChildren = new Dictionary<string, string[]>
        {
            { "ViewAccountBehaviour", new[] { "Account Scroll Container", "Account Scroll Container/Account Scroll Content", "Account Scroll Container/Account Scroll Content/Account Body Sizer", "Logged In As Title" } },
        };

        // Behaviours that live on the UI canvas although they name no UI component.
        static readonly HashSet<string> UITypes = new HashSet<string> { "ZalraDor.LabelDisplayerBehaviour" };

        readonly Assembly game;
        readonly Dictionary<Type, Component> sceneBehaviours = new Dictionary<Type, Component>();
        readonly List<PhotonView> scenePhotonViews = new List<PhotonView>();
        GameObject prefabs;
        GameObject canvas;
        CanvasScaler scaler;
        Camera mainCamera;
        Camera thumbnailCamera;

        public SceneBuilder(Assembly gameAssembly)
        {
            game = gameAssembly;
        }

        public MonoBehaviour Root { get; private set; }

        // The scene of the game: MyGUIBehaviour on "Scripts" (where GUIView finds GUITextures) and what its fields name.
        public MonoBehaviour BuildMain()
        {
            GameObject scripts = new GameObject("Scripts");
            Type guiTextures = GameType("GUITextures");
            if (guiTextures != null) scripts.AddComponent(guiTextures);
            Root = AddRoot(scripts, GameType("MyGUIBehaviour"));
            Finish();
            return Root;
        }

        // The iOS 64-bit bug scene: iOS64BitBugMainBehaviour and what its fields name.
        public MonoBehaviour BuildIOS64BitBug()
        {
            GameObject scripts = new GameObject("Scripts");
            Root = AddRoot(scripts, GameType("iOS64BitBugMainBehaviour"));
            Finish();
            return Root;
        }

        Type GameType(string name)
        {
            Type t = game.GetType(name);
            if (t == null) Debug.LogWarning("Scene: the game has no type " + name);
            return t;
        }

        void Finish()
        {
            MainCamera();
            ApplyServiceSettings(SceneBehaviour("AzureMobileServicesBehaviour"));
            // Scene views get their IDs in the editor: the same in every copy of the game.
            int id = 1;
            foreach (PhotonView view in scenePhotonViews)
                if (view.viewID == 0) view.viewID = id++;
        }

        // ---- the root's fields: each object the scene holds at the top level ----
        // The root behaviour is added last, so the parts it names get their Start first (they are Init-ed in its Start).
        MonoBehaviour AddRoot(GameObject go, Type rootType)
        {
            List<KeyValuePair<FieldInfo, object>> values = new List<KeyValuePair<FieldInfo, object>>();
            foreach (FieldInfo field in PublicFields(rootType))
            {
                Type type = field.FieldType;
                object value = null;
                if (type == typeof(GUISkin)) value = GUISkins.Make(field.Name);
                else if (type == typeof(GameObject)) value = TopLevelObject(field.Name);
                else if (typeof(Component).IsAssignableFrom(type)) value = TopLevelComponent(field.Name, type);
                if (value != null) values.Add(new KeyValuePair<FieldInfo, object>(field, value));
            }
            // The parts' own fields are filled once all parts exist, so a part that names another gets that one.
            foreach (Component part in new List<Component>(sceneBehaviours.Values)) Fill(part, 1);
            // On an active object AddComponent runs the new behaviour's Awake and OnEnable at
            // once, so they see the fields set on the next line still empty. In a scene loaded by
            // Unity, the inspector's values are in place before Awake. The parts made by
            // TopLevelComponent and NestedValue likewise get their Awake before Fill sets their
            // fields.
            MonoBehaviour root = (MonoBehaviour)go.AddComponent(rootType);
            foreach (KeyValuePair<FieldInfo, object> v in values) v.Key.SetValue(root, v.Value);
            return root;
        }

        GameObject TopLevelObject(string name)
        {
            if (PrefabFields.Contains(name)) return Prefab(name);
            if (name.EndsWith("Template", StringComparison.Ordinal))
                return UIChild(Canvas(), name);   // a view template on the canvas
            return new GameObject(name);
        }

        object TopLevelComponent(string name, Type type)
        {
            if (type == typeof(CanvasScaler)) return Scaler();
            if (typeof(Camera).IsAssignableFrom(type)) return CameraFor(name);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return TopLevelObject(name).transform;
            if (type.IsAbstract || type.IsInterface) return null;
            Component existing;
            if (sceneBehaviours.TryGetValue(type, out existing)) return existing;
            GameObject go = IsUI(type) ? UIChild(Canvas(), name) : new GameObject(name);
            Component c = AddComponent(go, type);
            sceneBehaviours[type] = c;
            return c;
        }

        // ---- nested fields: a child object for each component or object a behaviour names ----
        void Fill(Component owner, int depth)
        {
            if (depth > MaxDepth || owner.GetType().Assembly != game) return;
            bool ui = owner.transform is RectTransform;
            Transform parent = owner.transform;
            List<FieldInfo> fields = PublicFields(owner.GetType());
            // A view's Container (what its transitions show and hide) is the view's own object: the views are inactive
            // after MyGUIBehaviour.Start, and showing one must make it active again for its coroutines to run.
            FieldInfo container = fields.Find(f => f.Name == "Container" && f.FieldType == typeof(GameObject));
            if (container != null)
            {
                fields.Remove(container);
                if (container.GetValue(owner) == null) container.SetValue(owner, owner.gameObject);
            }
            // Groups (toolbars, rows, panels) come next: a part named after a group sits in it (FogOfWarHideToggle in
            // FogOfWarToolbar, SyncErrorText in SyncErrorRow), so hiding the group hides its parts.
            List<FieldInfo> groups = fields.FindAll(f => f.FieldType == typeof(GameObject) && GroupStem(f.Name) != null);
            foreach (FieldInfo g in groups) fields.Remove(g);
            fields.InsertRange(0, groups);
            foreach (FieldInfo field in fields)
            {
                object current = field.GetValue(owner);
                if (current != null && (!(current is UnityEngine.Object) || (UnityEngine.Object)current)) continue;
                Transform at = parent;
                if (!groups.Contains(field))
                {
                    int best = 0;
                    foreach (FieldInfo g in groups)
                    {
                        string stem = GroupStem(g.Name);
                        GameObject group = g.GetValue(owner) as GameObject;
                        if (group != null && field.Name.StartsWith(stem, StringComparison.Ordinal) && stem.Length > best) { best = stem.Length; at = group.transform; }
                    }
                }
                object value = NestedValue(owner, field, at, ui, depth);
                if (value == null) continue;
                field.SetValue(owner, value);
            }
            string[] named;
            if (NamedChildren.TryGetValue(owner.GetType().Name, out named))
                foreach (string path in named) NamedChild(parent, path);
            WireControls(owner, fields);
        }

        // ---- the scene's event wiring (persistent listeners set in the inspector) ----
        // Each Toggle, InputField and Button a behaviour names calls the behaviour's method named after it
        // (ShowGridToggle -> OnToggleShowGridChanged(bool), MiniEditToolbarNameInput -> OnMiniEditNameChanged(string)).
        static readonly HashSet<string> NoiseWords = new HashSet<string> { "On", "Toggle", "Changed", "Pressed", "Clicked", "Button", "Input", "Field", "Toolbar", "Text" };

        void WireControls(Component owner, List<FieldInfo> fields)
        {
            foreach (FieldInfo field in fields)
            {
                object control = field.GetValue(owner);
                Toggle toggle = control as Toggle;
                InputField input = control as InputField;
                Button button = control as Button;
                if (toggle == null && input == null && button == null) continue;
                Type argType = toggle != null ? typeof(bool) : input != null ? typeof(string) : null;
                MethodInfo method = MatchingMethod(owner.GetType(), field.Name, argType);
                if (method == null) continue;
                if (toggle != null) toggle.onValueChanged.AddListener(v => Invoke(owner, method, v));
                else if (input != null) input.onEndEdit.AddListener(v => Invoke(owner, method, v));
                else button.onClick.AddListener(() => Invoke(owner, method, null));
            }
        }

        static void Invoke(Component owner, MethodInfo method, object arg)
        {
            try
            {
                method.Invoke(owner, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static MethodInfo MatchingMethod(Type type, string fieldName, Type argType)
        {
            List<string> wanted = Words(fieldName);
            MethodInfo best = null;
            int bestScore = 0;
            bool tie = false;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (!m.Name.StartsWith("On", StringComparison.Ordinal) || m.ReturnType != typeof(void)) continue;
                if (argType == null ? ps.Length != 0 : ps.Length != 1 || ps[0].ParameterType != argType) continue;
                int score = 0;
                List<string> words = Words(m.Name);
                foreach (string w in wanted)
                    if (words.Exists(x => SameWord(x, w))) score++;
                if (score > bestScore) { best = m; bestScore = score; tie = false; }
                else if (score == bestScore && score > 0) tie = true;
            }
            return tie ? null : best;
        }

        static bool SameWord(string a, string b)
        {
            if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase)) return true;
            string shorter = a.Length < b.Length ? a : b, longer = a.Length < b.Length ? b : a;
            return longer.Length - shorter.Length == 1 && longer.StartsWith(shorter, StringComparison.OrdinalIgnoreCase);
        }

        static List<string> Words(string name)
        {
            List<string> words = new List<string>();
            int start = 0;
            for (int i = 1; i <= name.Length; i++)
                if (i == name.Length || char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    string w = name.Substring(start, i - start);
                    if (!NoiseWords.Contains(w)) words.Add(w);
                    start = i;
                }
            return words;
        }

        static string GroupStem(string name)
        {
            foreach (string suffix in new[] { "Toolbar", "Row", "Panel" })
                if (name.Length > suffix.Length && name.EndsWith(suffix, StringComparison.Ordinal)) return name.Substring(0, name.Length - suffix.Length);
            return null;
        }

        object NestedValue(Component owner, FieldInfo field, Transform parent, bool ui, int depth)
        {
            Type type = field.FieldType;
            string name = field.Name;
            if (type == typeof(GameObject))
            {
                if (PrefabFields.Contains(name)) return Prefab(name);
                GameObject go = Child(parent, name, ui);
                AddTemplateComponents(go, name, depth);
                return go;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                if (PrefabFields.Contains(name)) return Prefab(name).transform;
                return Child(parent, name, ui || type == typeof(RectTransform)).transform;
            }
            if (type == typeof(CanvasScaler)) return Scaler();
            if (typeof(Camera).IsAssignableFrom(type)) return CameraFor(name);
            if (type == typeof(Font)) return new Font { name = name };
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Component shared;
            if (type.Assembly == game && sceneBehaviours.TryGetValue(type, out shared)) return shared;
            // Mesh parts named <Part>Filter / <Part>Renderer share one child object.
            string childName = name;
            if (typeof(MeshFilter).IsAssignableFrom(type) && name.EndsWith("Filter", StringComparison.Ordinal)) childName = name.Substring(0, name.Length - "Filter".Length);
            if (typeof(Renderer).IsAssignableFrom(type) && name.EndsWith("Renderer", StringComparison.Ordinal)) childName = name.Substring(0, name.Length - "Renderer".Length);
            Transform existingChild = parent.Find(childName);
            GameObject child = existingChild != null ? existingChild.gameObject : Child(parent, childName, ui || IsUI(type) || type.Namespace == "UnityEngine.UI");
            Component c = child.GetComponent(type) ?? AddComponent(child, type);
            Fill(c, depth + 1);
            return c;
        }

        void AddTemplateComponents(GameObject go, string fieldName, int depth)
        {
            string[] typeNames;
            if (!TemplateComponents.TryGetValue(fieldName, out typeNames)) return;
            foreach (string typeName in typeNames)
            {
                Type t = GameType(typeName);
                if (t == null) continue;
                if (IsUI(t) && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
                Component c = AddComponent(go, t);
                Fill(c, depth + 1);
            }
        }

        GameObject Prefab(string name)
        {
            if (prefabs == null)
            {
                prefabs = new GameObject("Prefabs (assets, not in the scene)");
                prefabs.SetActive(false);
            }
            Transform found = prefabs.transform.Find(name);
            if (found != null) return found.gameObject;
            GameObject go = new GameObject(name);
            go.transform.SetParent(prefabs.transform, false);
            AddTemplateComponents(go, name, 1);
            return go;
        }

        void NamedChild(Transform parent, string path)
        {
            Transform t = parent;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                t = next != null ? next : Child(t, part, true).transform;
            }
        }

        // ---- building blocks ----
        Component AddComponent(GameObject go, Type type)
        {
            // A Photon.MonoBehaviour finds its PhotonView on its object.
            Type photonBehaviour = typeof(PhotonView).Assembly.GetType("Photon.MonoBehaviour");
            if (photonBehaviour != null && photonBehaviour.IsAssignableFrom(type) && go.GetComponent<PhotonView>() == null)
                AddComponent(go, typeof(PhotonView));
            Component c = go.AddComponent(type);
            // Its PhotonView observes it when it sends its state (OnPhotonSerializeView), as the prefab's inspector sets.
            if (photonBehaviour != null && photonBehaviour.IsAssignableFrom(type) && type.GetMethod("OnPhotonSerializeView") != null)
                go.GetComponent<PhotonView>().observed = c;
            PhotonView view = c as PhotonView;
            if (view != null && !InPrefab(go)) scenePhotonViews.Add(view);
            return c;
        }

        bool InPrefab(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (prefabs != null && t == prefabs.transform) return true;
            return false;
        }

        static GameObject Child(Transform parent, string name, bool ui)
        {
            GameObject go = new GameObject(name);
            if (ui) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject UIChild(GameObject parent, string name)
        {
            return Child(parent.transform, name, true);
        }

        bool IsUI(Type type)
        {
            if (UITypes.Contains(type.FullName)) return true;
            foreach (FieldInfo f in PublicFields(type))
            {
                Type ft = f.FieldType;
                if (ft == typeof(RectTransform) || ft.Namespace == "UnityEngine.UI") return true;
            }
            return false;
        }

        GameObject Canvas()
        {
            if (canvas == null)
            {
                canvas = new GameObject("Canvas");
                canvas.AddComponent<RectTransform>();
                scaler = canvas.AddComponent<CanvasScaler>();
                // The canvas's scale setter picks the GUI skin and the UI scale for the screen (GUISpec.OnGUI).
                Type scaleSetter = game.GetType("UIScaleSetterBehaviour");
                if (scaleSetter != null) Fill(AddComponent(canvas, scaleSetter), 1);
            }
            return canvas;
        }

        CanvasScaler Scaler()
        {
            Canvas();
            return scaler;
        }

        Camera MainCamera()
        {
            if (mainCamera == null)
            {
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                mainCamera = go.AddComponent<Camera>();
            }
            return mainCamera;
        }

        Camera CameraFor(string fieldName)
        {
            if (fieldName.IndexOf("Thumbnail", StringComparison.OrdinalIgnoreCase) < 0) return MainCamera();
            if (thumbnailCamera == null) thumbnailCamera = new GameObject(fieldName).AddComponent<Camera>();
            return thumbnailCamera;
        }

        // Public instance fields, the type's own first, then its bases' down to the engine's types.
        static List<FieldInfo> PublicFields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly && t.Assembly != typeof(PhotonView).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) result.Add(f);
            return result;
        }

        // ---- settings the scene's inspector holds ----
        // The Azure Mobile Services behaviour's address, application key and sign-in address.
        static void ApplyServiceSettings(Component amsBehaviour)
        {
            if (amsBehaviour == null) return;
            foreach (FieldInfo f in amsBehaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType != typeof(string)) continue;
                string n = f.Name.ToLowerInvariant();
                if (n.Contains("signin") || n.Contains("login")) f.SetValue(amsBehaviour, PlayerSettings.SignInUrl);
                else if (n.Contains("key")) f.SetValue(amsBehaviour, PlayerSettings.ApplicationKey);
                else if (n.Contains("url") || n.Contains("uri") || n.Contains("address") || n.Contains("endpoint")) f.SetValue(amsBehaviour, PlayerSettings.ServiceUrl);
            }
        }

        public Component SceneBehaviour(string typeName)
        {
            foreach (KeyValuePair<Type, Component> e in sceneBehaviours)
                if (e.Key.Name == typeName || e.Key.FullName == typeName) return e.Value;
            return null;
        }
    }
}
