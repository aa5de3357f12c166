// Stand-in for the Unity Editor's UnityEditor: only the members that the plug-in in src/ calls,
// plus what the stand-in editor (EditorHost) needs to drive them. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public readonly string menuItem;

        public MenuItem(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoad : Attribute { }

    public static class EditorApplication
    {
        public delegate void HierarchyWindowItemCallback(int instanceID, Rect selectionRect);

        public static HierarchyWindowItemCallback hierarchyWindowItemOnGUI;
    }

    public class EditorWindow : Object
    {
        internal static readonly List<EditorWindow> open = new List<EditorWindow>();

        public string title { get; set; }
        public Vector2 minSize { get; set; }
        public Rect position { get; set; } = new Rect(0, 0, 300, 300);
        public bool autoRepaintOnSceneChange { get; set; }

        // Creates the window on the first call and returns the open one after that.
        public static EditorWindow GetWindow(Type t, bool utility, string title)
        {
            var window = open.FirstOrDefault(w => w.GetType() == t);
            if (window == null)
            {
                window = (EditorWindow)Activator.CreateInstance(t);
                window.title = title;
                open.Add(window);
            }
            return window;
        }

        public void Show() { }
    }

    public static class Selection
    {
        // As in the editor, the getter hands out a copy: only setting the array changes the selection.
        static Object[] selected = new Object[0];
        public static Object[] objects { get { return (Object[])selected.Clone(); } set { selected = value; } }

        public static GameObject[] gameObjects { get { return objects.OfType<GameObject>().ToArray(); } }
    }

    public static class AssetDatabase
    {
        public static string GetAssetPath(Object assetObject) { return assetObject.assetPath ?? ""; }

        // Paths such as "Assets/..." are relative to the project folder, the current folder.
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (!File.Exists(assetPath) && !Directory.Exists(assetPath))
                return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(assetPath);
            asset.assetPath = assetPath;
            return asset;
        }

        public static Texture GetCachedIcon(string path) { return (Texture)LoadAssetAtPath(path, typeof(Texture)); }
    }

    public static class AssetPreview
    {
        public static Texture GetMiniThumbnail(Object obj) { return new Texture { name = obj.GetType().Name }; }
    }

    public class MonoScript : Object
    {
        public static MonoScript FromMonoBehaviour(MonoBehaviour behaviour) { return new MonoScript { name = behaviour.GetType().Name }; }
    }

    public static class EditorUtility
    {
        internal static readonly Queue<int> answers = new Queue<int>();

        public static Object InstanceIDToObject(int instanceID)
        {
            Object obj;
            return Object.live.TryGetValue(instanceID, out obj) ? obj : null;
        }

        // Answers with the button index that the host queued: 0 ok, 1 cancel, 2 alt.
        public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt)
        {
            Console.WriteLine(title + " " + message + " " + ok + " / " + cancel + " / " + alt);
            return answers.Dequeue();
        }
    }

    public enum ReplacePrefabOptions { ConnectToPrefab }

    public static class PrefabUtility
    {
        public static Object CreateEmptyPrefab(string path)
        {
            File.WriteAllText(path, "");
            return AssetDatabase.LoadAssetAtPath(path, typeof(GameObject));
        }

        // The prefab file holds the object's hierarchy as text: names, local positions and particle values.
        public static GameObject ReplacePrefab(GameObject go, Object targetPrefab, ReplacePrefabOptions options)
        {
            var text = new StringBuilder();
            Write(go, "", text);
            File.WriteAllText(targetPrefab.assetPath, text.ToString());
            return (GameObject)targetPrefab;
        }

        static void Write(GameObject go, string indent, StringBuilder text)
        {
            text.AppendLine(indent + go.name + " " + go.transform.localPosition);
            var particles = go.GetComponent<ParticleSystem>();
            if (particles)
            {
                text.AppendLine(indent + "  startSize " + particles.startSize + " gravityModifier " + particles.gravityModifier
                    + " startSpeed " + particles.startSpeed + " loop " + particles.loop);
                foreach (var value in particles.serialized)
                {
                    var curve = value.Value as AnimationCurve;
                    text.AppendLine(indent + "  " + value.Key + " " + (curve == null ? value.Value : string.Join(" ", curve.keys.Select(k => k.value))));
                }
            }
            foreach (Transform child in go.transform)
                Write(child.gameObject, indent + "  ", text);
        }
    }

    // Reads a copy of the object's serialized values; changes reach the object at ApplyModifiedProperties.
    public class SerializedObject
    {
        readonly Object target;
        readonly Dictionary<string, object> values;

        public SerializedObject(Object obj)
        {
            target = obj;
            values = new Dictionary<string, object>(obj.serialized);
        }

        public SerializedProperty FindProperty(string propertyPath) { return new SerializedProperty(values, propertyPath); }

        public bool ApplyModifiedProperties()
        {
            target.serialized = new Dictionary<string, object>(values);
            return true;
        }
    }

    // A path not set yet reads 0 or an empty curve. Curves go in and out as copies, so a stored
    // curve is never shared.
    public class SerializedProperty
    {
        readonly Dictionary<string, object> values;
        readonly string path;

        internal SerializedProperty(Dictionary<string, object> values, string path)
        {
            this.values = values;
            this.path = path;
        }

        public float floatValue
        {
            get { object value; return values.TryGetValue(path, out value) ? (float)value : 0; }
            set { values[path] = value; }
        }

        public AnimationCurve animationCurveValue
        {
            get { object value; return new AnimationCurve(values.TryGetValue(path, out value) ? ((AnimationCurve)value).keys : new Keyframe[0]); }
            set { values[path] = new AnimationCurve(value.keys); }
        }
    }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel = new GUIStyle(), miniLabel = new GUIStyle(), label = new GUIStyle(),
            miniButtonMid = new GUIStyle(), miniButtonRight = new GUIStyle();
    }

    // Layout draws nothing; a label or slider prints one line of what it shows.
    public static class EditorGUILayout
    {
        internal static float? slider;

        public static void Space() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }

        public static void EndHorizontal() { }

        public static void BeginVertical(params GUILayoutOption[] options) { }

        public static void EndVertical() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }

        public static void EndScrollView() { }

        public static void LabelField(string label, GUIStyle style) { GUI.Print(label); }

        // Returns the value that the host queued, kept in the slider's range, else the value given.
        public static float Slider(float value, float leftValue, float rightValue)
        {
            if (slider.HasValue && GUI.enabled)
                value = Math.Clamp(slider.Value, leftValue, rightValue);
            slider = null;
            GUI.Print("slider " + value.ToString("0.00"));
            return value;
        }
    }

    public static class Handles
    {
        public static Color color { get; set; }

        public static void BeginGUI() { }

        public static void EndGUI() { }

        public static void DrawSolidRectangleWithOutline(Vector3[] verts, Color faceColor, Color outlineColor) { }

        public static void DrawLine(Vector3 p1, Vector3 p2) { }
    }
}
