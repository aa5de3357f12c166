// The start: builds a small scene and plays the Unity Editor's part through the stand-in in stubs/.
// dotnet run --project example [multiplier]
using System;
using System.Globalization;
using UnityEditor;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        // InvariantCulture makes "1.5" parse the same under any locale; with no argument the
        // multiplier is 1.5, and text that is not a number makes float.Parse throw before any
        // object is built.
        float multiplier = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 1.5f;

        // Two roots are built, Fire and Smoke, and Fire holds Sparks, which holds Embers, so one
        // selection covers systems nested two levels deep.
        GameObject fire = NewSystem("Fire", null, 1);
        GameObject sparks = NewSystem("Sparks", fire, 0.5f);
        sparks.transform.localPosition = new Vector3(0, 2, 0);
        GameObject embers = NewSystem("Embers", sparks, 0.2f);
        GameObject smoke = NewSystem("Smoke", null, 2);
        smoke.GetComponent<ParticleSystem>().loop = false;

        EditorHost.LoadPlugin(typeof(FXQuestScaler).Assembly);
        EditorHost.RunMenuItem("Window/FX Quest/Scaler");
        // Only the two roots are selected; the nested Sparks and Embers are expected to follow
        // their root.
        EditorHost.Select(fire, smoke);
        // The slider value is only queued here and is read by the window's next OnGUI, so
        // DrawWindows has to come before the Update calls.
        EditorHost.MoveSlider(multiplier);
        EditorHost.DrawWindows();
        // The tests show that the new scale lands on the sixth Update and not before, so fewer
        // than six calls would print unscaled values.
        for (int i = 0; i < 6; i++)
            EditorHost.Update();

        Console.WriteLine("== Hierarchy");
        EditorHost.DrawHierarchy();
        Console.WriteLine("== FX Quest Scaler");
        EditorHost.DrawWindows();
        Console.WriteLine("== Particle systems");
        foreach (GameObject go in new[] { fire, sparks, embers, smoke })
        {
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            // A fresh SerializedObject is taken per object so that the printout reads the values
            // that were last applied.
            SerializedObject serialized = new SerializedObject(particles);
            Console.WriteLine(go.name + ": position " + go.transform.localPosition + ", start size " + particles.startSize
                + ", start speed " + particles.startSpeed + ", shape radius " + serialized.FindProperty("ShapeModule.radius").floatValue
                + ", velocity y keys " + string.Join(" ", Array.ConvertAll(serialized.FindProperty("VelocityModule.y.maxCurve").animationCurveValue.keys, k => k.value)));
        }
    }

    static GameObject NewSystem(string name, GameObject parent, float size)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        particles.startSize = size;
        // Start speed is five times the size, so Sparks at 0.5 starts at 2.5.
        particles.startSpeed = 5 * size;
        SerializedObject serialized = new SerializedObject(particles);
        serialized.FindProperty("ShapeModule.radius").floatValue = size;
        // The keys are size and twice the size, so Embers at 0.2 gets 0.2 and 0.4.
        serialized.FindProperty("VelocityModule.y.maxCurve").animationCurveValue = new AnimationCurve(new Keyframe(0, size), new Keyframe(1, 2 * size));
        // The SerializedObject edits a copy, and without this call the radius and curve would
        // never reach the particle system.
        serialized.ApplyModifiedProperties();
        return go;
    }
}
