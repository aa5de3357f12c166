// Stand-in for the Unity Editor's own part, not a Unity API: it loads the plug-in, runs menu
// items, sends window messages, draws the hierarchy rows and takes a user's click, slider value
// or dialog answer.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public static class EditorHost
{
    static readonly List<Assembly> plugins = new List<Assembly>();

    // Loading runs the static constructors of the plug-in's [InitializeOnLoad] classes.
    public static void LoadPlugin(Assembly plugin)
    {
        if (plugins.Contains(plugin))
            return;
        plugins.Add(plugin);
        foreach (var type in plugin.GetTypes().Where(t => t.IsDefined(typeof(InitializeOnLoad), false)))
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
    }

    // "Window/FX Quest/Scaler %e" is the item "Window/FX Quest/Scaler" with the shortcut Ctrl+E.
    public static void RunMenuItem(string path)
    {
        var method = plugins.SelectMany(a => a.GetTypes())
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .First(m => m.GetCustomAttributes<MenuItem>().Any(a => Regex.Replace(a.menuItem, @" [%#&_]\S*$", "") == path));
        Invoke(method, null);
    }

    public static void Select(params Object[] objects)
    {
        Selection.objects = objects;
        Send("OnSelectionChange");
    }

    public static void Update() { Send("Update"); }

    public static void DrawWindows() { Send("OnGUI"); }

    static void Send(string message)
    {
        foreach (var window in EditorWindow.open.ToArray())
        {
            var method = window.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                Invoke(method, window);
        }
    }

    static void Invoke(MethodInfo method, object target)
    {
        try { method.Invoke(target, null); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    static List<GameObject> SceneRoots()
    {
        return Object.live.Values.OfType<GameObject>().Where(go => go.assetPath == null && go.transform.parent == null)
            .OrderBy(go => go.GetInstanceID()).ToList();
    }

    // Calls the hierarchy callback for each scene object's row, 200 wide and 16 high.
    public static void DrawHierarchy()
    {
        int row = 0;
        foreach (var root in SceneRoots())
            DrawRow(root, "", ref row);
    }

    static void DrawRow(GameObject go, string indent, ref int row)
    {
        System.Console.WriteLine(indent + go.name);
        if (EditorApplication.hierarchyWindowItemOnGUI != null)
            EditorApplication.hierarchyWindowItemOnGUI(go.GetInstanceID(), new Rect(0, 16 * row++, 200, 16));
        foreach (Transform child in go.transform)
            DrawRow(child.gameObject, indent + "  ", ref row);
    }

    public static void NewScene()
    {
        foreach (var root in SceneRoots())
            Object.DestroyImmediate(root);
        Select();
    }

    public static void Click(string label) { GUI.clicks.Add(label); }

    public static void MoveSlider(float value) { EditorGUILayout.slider = value; }

    public static void AnswerDialog(int answer) { EditorUtility.answers.Enqueue(answer); }
}
