// Stand-in for the Unity Editor's UnityEngine: only the members that the plug-in in src/ calls,
// plus what the stand-in editor (EditorHost) needs to drive them. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal static readonly Dictionary<int, Object> live = new Dictionary<int, Object>();
        readonly int id = ++lastId;
        internal string assetPath;
        // Serialized values by property path, as SerializedObject reads and writes them.
        internal Dictionary<string, object> serialized = new Dictionary<string, object>();

        string objectName;

        // As in the editor, a destroyed object's name can no longer be read.
        public string name
        {
            get { if (destroyed) throw new InvalidOperationException(GetType().Name + " has been destroyed"); return objectName; }
            set { objectName = value; }
        }

        public Object() { live[id] = this; }

        public int GetInstanceID() { return id; }

        internal bool destroyed { get { return !live.ContainsKey(id); } }

        public static void DestroyImmediate(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyImmediate(child.gameObject);
                go.transform.parent = null;
                foreach (var component in go.components) live.Remove(component.id);
            }
            live.Remove(obj.id);
        }

        // The editor's null check: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object obj) { return obj != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return id; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            // Setting a parent leaves localPosition as it was in this stub, unlike Unity, which
            // keeps the world position and so changes localPosition when the new parent is offset.
            set
            {
                if ((object)parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if ((object)value != null) value.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class MonoBehaviour : Component { }

    public class ParticleSystem : Component
    {
        public float startSize { get; set; }
        public float gravityModifier { get; set; }
        public float startSpeed { get; set; }
        public bool loop { get; set; } = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play and Stop change only this system here, unlike Unity, where both also act on the
        /// child particle systems unless withChildren is false.
        /// </summary>
        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystemRenderer : Component
    {
        public float maxParticleSize { get; set; }
    }

    public class Texture : Object { }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }

        public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        Keyframe[] stored;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Hands out a copy and keeps a copy, as the editor's curve does.
        public Keyframe[] keys
        {
            get { return (Keyframe[])stored.Clone(); }
            set { stored = (Keyframe[])value.Clone(); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        // The current folder is the project folder, so "Assets/..." paths are relative to it.
        public static string dataPath { get { return System.IO.Path.GetFullPath("Assets"); } }
    }

    public enum TextAnchor { MiddleLeft, MiddleCenter }

    public enum ScaleMode { ScaleToFit }

    public class GUIStyle
    {
        public TextAnchor alignment;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other) { alignment = other.alignment; }
    }

    public class GUILayoutOption { }

    // IMGUI: layout draws nothing; what a control shows is printed as one line.
    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();

        public static bool enabled { get; set; } = true;

        internal static void Print(string line, Rect? rect = null)
        {
            Console.WriteLine(rect.HasValue ? line + " x=" + rect.Value.x + " width=" + rect.Value.width : line);
        }

        // A button is pressed once, when the host queued a click on its label and it is enabled.
        internal static bool Pressed(string text, Rect? position)
        {
            Print("[" + text + "]", position);
            return enabled && clicks.Remove(text);
        }

        public static bool Button(Rect position, string text) { return Pressed(text, position); }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            Print("icon " + image.name, position);
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text, null); }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text, null); }

        /// <summary>
        /// Height and Width ignore their value in this stub, unlike Unity, whose options fix the
        /// laid-out size of the control.
        /// </summary>
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }
    }
}
