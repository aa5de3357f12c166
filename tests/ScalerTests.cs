// Drives the plug-in as the stand-in editor in stubs/ runs it: menu items, selection, window
// messages, hierarchy rows, clicks, slider values and dialog answers.
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The editor's state (selection, open windows, captured originals) is shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScalerTests
{
    /// <summary>
    /// This is the folder the save button writes to, relative to the current folder, which the stub
    /// treats as the project folder; the save test deletes it first and counts its files.
    /// </summary>
    const string RescaleFolder = "Assets/FX Quest/_Prefabs/Rescale/";

    /// <summary>
    /// xUnit builds a new instance for each test. LoadPlugin returns at once for an assembly it
    /// already loaded, and the menu item returns the open window, so every test drives the same
    /// window and its state.
    /// </summary>
    public ScalerTests()
    {
        EditorHost.LoadPlugin(typeof(FXQuestScaler).Assembly);
        EditorHost.RunMenuItem("Window/FX Quest/Scaler");
        EditorHost.NewScene();
        // Each test starts from the multiplier 1.
        EditorHost.Select(NewSystem("Reset"));
        Rescale(1);
        // The second NewScene destroys the Reset system and clears the selection, so each test
        // begins with an empty scene.
        EditorHost.NewScene();
    }

    /// <summary>
    /// Every system starts at size 1, radius 1 and velocity keys 1 and 2, so a multiplier m should
    /// read m, m, and m and 2m.
    /// </summary>
    static GameObject NewSystem(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        particles.startSize = 1;
        SerializedObject serialized = new SerializedObject(particles);
        serialized.FindProperty("ShapeModule.radius").floatValue = 1;
        serialized.FindProperty("VelocityModule.y.maxCurve").animationCurveValue = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2));
        serialized.ApplyModifiedProperties();
        return go;
    }

    static ParticleSystem Particles(GameObject go) { return go.GetComponent<ParticleSystem>(); }

    static float Size(GameObject go) { return Particles(go).startSize; }

    /// <summary>
    /// Each call makes a new SerializedObject, so a read sees what was last applied; a value set
    /// through the returned property stays in that copy.
    /// </summary>
    static SerializedProperty Property(GameObject go, string path) { return new SerializedObject(Particles(go)).FindProperty(path); }

    static float[] Keys(GameObject go, string path) { return Property(go, path).animationCurveValue.keys.Select(k => k.value).ToArray(); }

    /// <summary>
    /// The directory is created first because the stub's LoadAssetAtPath gives null for a path that
    /// does not exist. The result is a selectable asset that is not a GameObject.
    /// </summary>
    static Object Folder()
    {
        Directory.CreateDirectory("Assets/FX Quest");
        return AssetDatabase.LoadAssetAtPath("Assets/FX Quest", typeof(Object));
    }

    /// <summary>
    /// The stub's Slider takes the queued value once, at the next OnGUI, and clears it. The sixth
    /// Update then applies the scale.
    /// </summary>
    static void Rescale(float multiplier)
    {
        EditorHost.MoveSlider(multiplier);
        EditorHost.DrawWindows();
        for (int i = 0; i < 6; i++)
            EditorHost.Update();
    }

    /// <summary>
    /// The finally block puts the console back even when the action throws, so output from later
    /// tests is not swallowed.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    static string Window() { return Output(EditorHost.DrawWindows); }

    [Fact]
    public void MenuItemsOpenOneWindowAndShowWindowCapturesTheGivenObject()
    {
        EditorHost.RunMenuItem("Window/FX Quest/Scaler");
        FXQuestScaler window = FXQuestScaler.m_Window;
        Assert.Equal("FX Quest Scaler", window.title);
        Assert.Equal(250, window.minSize.x);
        Assert.Equal(120, window.minSize.y);
        // The particle context menu item gives back the window that is already open instead of a
        // second one.
        EditorHost.RunMenuItem("CONTEXT/ParticleSystem/FX Quest Scaler");
        Assert.Same(window, FXQuestScaler.m_Window);

        GameObject fire = NewSystem("Fire");
        // ShowWindow replaces the selection with the given object alone.
        FXQuestScaler.ShowWindow(fire);
        Assert.Same(fire, Selection.objects.Single());
        Assert.Contains("name\n   Fire\nloop\n", Window());
    }

    [Fact]
    public void HierarchyRowsShowIconsAndTheRootsScalerButtonOpensTheWindowOnThatRoot()
    {
        GameObject fire = NewSystem("Fire");
        NewSystem("Sparks", fire);
        new GameObject("Light");

        // Each row is 200 wide. The icon takes the last 16 (x = 200 - 16 = 184) and the button
        // takes the 44 before it (x = 184 - 44 = 140). Sparks gets an icon but no button because
        // it is not a root, and Light, which has no particle system, gets neither.
        Assert.Equal("Fire\nicon ParticleSystem x=184 width=16\n[Scaler] x=140 width=44\n"
            + "  Sparks\nicon ParticleSystem x=184 width=16\nLight\n", Output(EditorHost.DrawHierarchy));

        // The queued click is taken by the first button labelled Scaler to be drawn, and only
        // Fire's row has one.
        EditorHost.Click("Scaler");
        EditorHost.DrawHierarchy();
        Assert.Contains("name\n   Fire\nloop\n", Window());
    }

    [Fact]
    public void SelectionCapturesEachRootOnceWithItsNestedSystems()
    {
        GameObject smoke = NewSystem("Smoke");
        Particles(smoke).loop = false;
        GameObject fire = NewSystem("Fire");
        GameObject sparks = NewSystem("Sparks", fire);
        GameObject embers = NewSystem("Embers", sparks);

        Object folder = Folder();
        File.WriteAllText("Assets/FX Quest/Icon.png", "");
        Object asset = AssetDatabase.LoadAssetAtPath("Assets/FX Quest/Icon.png", typeof(Texture));
        // The selection mixes a looping and a non-looping root, a plain GameObject, a folder, a
        // file asset, and Sparks alongside its own root. Only Fire and Smoke are listed.
        EditorHost.Select(smoke, new GameObject("Plain"), folder, asset, sparks, fire);
        EditorStyles.label.alignment = TextAnchor.MiddleLeft;
        // Fire is listed before Smoke although Smoke was both created and selected first. The loop
        // column reads yes for Fire and no for Smoke.
        Assert.Contains("name\n   Fire\n   Smoke\nloop\nyes\nno\n", Window());
        // The list's alignments are undone, as the label style is shared by every window.
        Assert.Equal(TextAnchor.MiddleLeft, EditorStyles.label.alignment);
        Rescale(2);
        // Embers is two levels under Fire and was never selected, yet it is scaled too.
        Assert.Equal(new[] { 2f, 2f, 2f }, new[] { Size(fire), Size(sparks), Size(embers) });

        // Left out of the selection and selected again, Fire keeps the originals it had.
        EditorHost.Select(smoke);
        EditorHost.Select(fire, smoke);
        Rescale(1);
        // Scaling by 1 gives back 1 rather than 2, so the values are scaled from the stored
        // originals, not from their current state.
        Assert.Equal(new[] { 1f, 1f }, new[] { Size(fire), Size(embers) });

        Object.DestroyImmediate(smoke);
        EditorHost.Select(fire);
        // After Smoke is destroyed, the list shows only Fire, whose name now carries the last
        // scale it was given.
        Assert.Contains("name\n   Fire (S=1.00)\nloop\nyes\n", Window());
    }

    [Fact]
    public void RescaleWaitsSixUpdatesThenScalesEveryCapturedValueFromTheOriginals()
    {
        GameObject fire = NewSystem("Fire");
        Particles(fire).loop = false;
        fire.transform.localPosition = new Vector3(1, 0, 0);
        GameObject sparks = NewSystem("Sparks", fire);
        sparks.transform.localPosition = new Vector3(0, 2, 0);
        SerializedObject serialized = new SerializedObject(Particles(sparks));
        // A curve set only on Sparks checks that curves other than the velocity one are scaled as
        // well.
        serialized.FindProperty("ForceModule.x.maxCurve").animationCurveValue = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 3));
        serialized.ApplyModifiedProperties();
        EditorHost.Select(fire);

        EditorHost.MoveSlider(1.5f);
        EditorHost.DrawWindows();
        // Five updates leave both the name and the size as they were.
        for (int i = 0; i < 5; i++)
            EditorHost.Update();
        Assert.Equal("Fire", fire.name);
        Assert.Equal(1, Size(fire));
        EditorHost.Update();

        Assert.Equal("Fire (S=1.50)", fire.name);
        Assert.True(Particles(fire).isPlaying);
        Assert.Equal(1.5f, Size(fire));
        Assert.Equal(1.5f, Property(fire, "ShapeModule.radius").floatValue);
        // The velocity keys 1 and 3... correction: the velocity keys 1 and 2 times 1.5 give 1.5
        // and 3, and the force keys 1 and 3 give 1.5 and 4.5.
        Assert.Equal(new[] { 1.5f, 3f }, Keys(fire, "VelocityModule.y.maxCurve"));
        Assert.Equal(new[] { 1.5f, 4.5f }, Keys(sparks, "ForceModule.x.maxCurve"));
        // The child's offset is scaled, (0, 2, 0) times 1.5 giving (0, 3, 0), while the root keeps
        // its own position (1, 0, 0).
        Assert.Equal("(0.00, 3.00, 0.00)", sparks.transform.localPosition.ToString());
        Assert.Equal("(1.00, 0.00, 0.00)", fire.transform.localPosition.ToString());

        Rescale(0.5f);
        // The result is 0.5 and not 0.75 (1.5 times 0.5), because the scale is taken from the
        // originals. In the same way the keys become 0.5 and 1.5 and the offset (0, 1, 0).
        Assert.Equal(0.5f, Size(sparks));
        Assert.Equal(new[] { 0.5f, 1.5f }, Keys(sparks, "ForceModule.x.maxCurve"));
        Assert.Equal("(0.00, 1.00, 0.00)", sparks.transform.localPosition.ToString());
    }

    [Fact]
    public void PlayAndStopReachEverySystemUnderTheSelection()
    {
        GameObject fire = NewSystem("Fire");
        GameObject sparks = NewSystem("Sparks", fire);
        EditorHost.Select(fire, sparks);

        EditorHost.Click("Play");
        EditorHost.DrawWindows();
        // The stub's Play marks only its own system, so both being on shows that the window
        // reaches each system itself.
        Assert.True(Particles(fire).isPlaying && Particles(sparks).isPlaying);
        EditorHost.Click("Stop");
        EditorHost.DrawWindows();
        Assert.False(Particles(fire).isPlaying || Particles(sparks).isPlaying);
    }

    [Fact]
    public void SaveAsPrefabsWritesEachRootAndAsksBeforeOverwriting()
    {
        // With no files left over, the first save asks nothing. That matters because a dialog with
        // no queued answer would make the stub's Dequeue throw.
        if (Directory.Exists(RescaleFolder))
            Directory.Delete(RescaleFolder, true);
        GameObject fire = NewSystem("Fire");
        GameObject sparks = NewSystem("Sparks", fire);
        sparks.transform.localPosition = new Vector3(0, 2, 0);
        GameObject smoke = NewSystem("Smoke");
        EditorHost.Select(fire, smoke);
        Rescale(1.5f);

        EditorHost.Click("Save as Prefabs");
        EditorHost.DrawWindows();
        // Each root is saved under its renamed name, the root name followed by the scale suffix.
        string firePrefab = RescaleFolder + "Fire (S=1.50).prefab", smokePrefab = RescaleFolder + "Smoke (S=1.50).prefab";
        Assert.Contains("startSize 1.5", File.ReadAllText(firePrefab));
        // The child is written on its own indented line with its scaled offset.
        Assert.Contains("\n  Sparks (0.00, 3.00, 0.00)\n", File.ReadAllText(firePrefab));
        Assert.Contains("ShapeModule.radius 1.5", File.ReadAllText(smokePrefab));

        // No keeps Fire's file, Yes writes Smoke's again.
        File.WriteAllText(firePrefab, "old");
        File.WriteAllText(smokePrefab, "old");
        // Answers are taken in order, so the first goes to Fire's dialog and the second to
        // Smoke's.
        EditorHost.AnswerDialog(1);
        EditorHost.AnswerDialog(0);
        EditorHost.Click("Save as Prefabs");
        EditorHost.DrawWindows();
        Assert.Equal("old", File.ReadAllText(firePrefab));
        Assert.Contains("startSize 1.5", File.ReadAllText(smokePrefab));

        // Cancel on Fire skips Smoke without asking.
        File.WriteAllText(smokePrefab, "old");
        // Only one answer is queued; if Smoke's dialog were also shown, the empty queue would
        // throw.
        EditorHost.AnswerDialog(2);
        EditorHost.Click("Save as Prefabs");
        EditorHost.DrawWindows();
        Assert.Equal("old", File.ReadAllText(smokePrefab));

        EditorHost.Select(Folder());
        EditorHost.Click("Save as Prefabs");
        // A folder alone is not a GameObject, so saving only logs a warning, and the file count
        // stays at the two roots.
        Assert.Contains("Warning: No GameObjects Selected\n", Window());
        Assert.Equal(2, Directory.GetFiles(RescaleFolder).Length);
    }

    [Fact]
    public void SelectionQueriesTellRootsAndSelectedSystems()
    {
        GameObject fire = NewSystem("Fire");
        GameObject sparks = NewSystem("Sparks", fire);
        GameObject plain = new GameObject("Plain");
        plain.transform.parent = fire.transform;
        GameObject embers = NewSystem("Embers", plain);
        Object folder = Folder();

        // Fire is a root with a particle system. Embers sits under a plain object, so it is not a
        // root.
        Assert.True(FXQuestScaler.IsSelectedObjectRootOfParticle(fire));
        Assert.True(FXQuestContextMenu.IsSelectedObjectRootOfParticle(fire));
        Assert.False(FXQuestScaler.IsSelectedObjectRootOfParticle(embers));
        Assert.False(FXQuestContextMenu.IsSelectedObjectRootOfParticle(embers));

        // With an empty selection, both the button check and the particle check are false.
        Assert.False(FXQuestContextMenu.ShouldEnableThisButton(fire));
        Assert.False(FXQuestContextMenu.IsThisGameObjectInSelectionList(fire));
        Assert.False(FXQuestScaler.CheckIsThisItemParticleSystem());

        EditorHost.Select(folder);
        // A selection that holds only a folder, or Fire and a folder, enables Fire's button.
        // Adding Sparks or the plain child disables it.
        Assert.True(FXQuestContextMenu.ShouldEnableThisButton(fire));
        EditorHost.Select(fire, folder);
        Assert.True(FXQuestContextMenu.ShouldEnableThisButton(fire));
        Assert.True(FXQuestContextMenu.IsThisGameObjectInSelectionList(fire));
        Assert.False(FXQuestContextMenu.IsThisGameObjectInSelectionList(sparks));
        EditorHost.Select(fire, sparks);
        Assert.False(FXQuestContextMenu.ShouldEnableThisButton(fire));
        Assert.True(FXQuestScaler.CheckIsThisItemParticleSystem());
        EditorHost.Select(fire, plain);
        Assert.False(FXQuestContextMenu.ShouldEnableThisButton(fire));
        // Plain has no particle system, so a selection that includes it fails the check.
        Assert.False(FXQuestScaler.CheckIsThisItemParticleSystem());
    }

    [Fact]
    public void RemovingUnselectedRootsDropsTheirOriginalsAndTheirChildren()
    {
        GameObject fire = NewSystem("Fire");
        GameObject sparks = NewSystem("Sparks", fire);
        GameObject smoke = NewSystem("Smoke");
        EditorHost.Select(fire);
        Rescale(2);

        EditorHost.Select(smoke);
        FXQuestScaler.RemoveUnseletedItemFromParentList();
        EditorHost.Select(fire);
        Rescale(3);
        // After its originals are dropped, Fire captures size 2 as new originals, so a multiplier
        // of 3 gives 2 × 3 = 6 and not 3.
        Assert.Equal(new[] { 6f, 6f }, new[] { Size(fire), Size(sparks) });
    }
}
