/*
 * Draws extra controls into each row of the Unity editor's Hierarchy window. A static constructor
 * registers OnHierarchyGUI once, when the editor loads scripts. That callback then runs for every
 * row on each repaint. It puts icons at the right edge of the row, and it adds a "Scaler" button
 * to particle-system objects that have no particle-system ancestor. The other public helpers check
 * the current editor selection with the same ancestor walk, but OnHierarchyGUI doesn't call them.
 */
using UnityEngine;
using UnityEditor;
using System.IO;

[InitializeOnLoad]
public class FXQuestContextMenu
{
    private static Vector2 m_MenuPosition;

    //static constructor is called on startup
    static FXQuestContextMenu()
    {
        // Subscribing here means the callback is attached without any menu or window being opened
        // first.
        EditorApplication.hierarchyWindowItemOnGUI += OnHierarchyGUI;
    }

    /// <summary>
    /// Adds a button to the hierarchy
    /// </summary>
    /// <param name="instanceID">Instance ID.</param>
    /// <param name="selectionRect">Selection rect.</param>
    private static void OnHierarchyGUI(int instanceID, Rect selectionRect)
    {
        // Rows whose instance ID isn't a GameObject draw nothing.
        GameObject gameObject = EditorUtility.InstanceIDToObject(instanceID) as GameObject;
        if (gameObject == null)
        {
            return;
        }

        int iconWidth = 16;

        Rect positionRect = selectionRect;
        // Icons fill from the right edge leftward. For example, a row at x=0 with width 200 puts
        // the first 16-wide icon at x=184.
        positionRect.x = selectionRect.x + selectionRect.width - iconWidth;
        positionRect.y = selectionRect.y - 1;
        positionRect.width  = iconWidth;
        positionRect.height = 16;

        foreach (Component component in gameObject.GetComponents<Component>())
        {
            // GetComponents returns null entries for missing scripts, so the null check skips them
            // along with Transform.
            if (component is Transform || component == null)
            {
                //Don't draw anything for Transform components or missing components.
                continue;
            }

            Texture texture = null;

            if(component is ParticleSystem)
            {
                if(component is MonoBehaviour)
                {
                    var script = MonoScript.FromMonoBehaviour(component as MonoBehaviour);
                    texture = AssetDatabase.GetCachedIcon(AssetDatabase.GetAssetPath(script));
                }

                if(texture == null)
                {
                    // When no script icon was found, the editor's built-in mini thumbnail for the
                    // component type is used.
                    texture = GetMiniThumbnail(component);
                }

                if(texture != null)
                {
                    GUI.DrawTexture(positionRect, texture, ScaleMode.ScaleToFit);
                    // Each drawn icon moves the next slot one icon width left, so 184 becomes 168
                    // in the example.
                    positionRect.x -= positionRect.width;
                }
            }
        }

        {
            ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                int scalerButtonWidth = 44;
                Rect scalerButtonRect = selectionRect;
                // The button sits one icon slot in from the right edge: with x=0 and width 200, it
                // spans 140 to 184.
                scalerButtonRect.x = selectionRect.x + selectionRect.width - (scalerButtonWidth + iconWidth);
                scalerButtonRect.y = selectionRect.y - 1;
                scalerButtonRect.width  = scalerButtonWidth;
                scalerButtonRect.height = 16;

                // Only the topmost particle object in a chain gets the button, so nested
                // sub-emitters don't get their own Scaler.
                bool isRoot = IsSelectedObjectRootOfParticle(gameObject);
                if (isRoot)
                {
                    if(particleSystem)
                    {
                        GUI.enabled = true; //enable button click
                        if (GUI.Button(scalerButtonRect, "Scaler"))
                        {
                            FXQuestScaler.ShowWindow(gameObject);
                        }
                        GUI.enabled = true;
                    }
                }
            }
        }
    }

    //determines if this particle gameobject is a root for sub emitter particle systems
    public static bool IsSelectedObjectRootOfParticle(GameObject gameObject)
    {
        bool isRoot = true;

        // The walk starts at the parent, so the object's own ParticleSystem is ignored, and an
        // object with no parent counts as a root.
        for (Transform p = gameObject.transform.parent; p != null; p = p.parent)
        {
            ParticleSystem particleSystem = p.gameObject.GetComponent<ParticleSystem>();
            if (particleSystem)
            {
                isRoot = false;
                break;
            }
        }
        return isRoot;
    }

    public static bool ShouldEnableThisButton(GameObject gameObject)
    {
        bool shouldEnable = false;

        // An empty selection returns false. A selection made up only of assets or folders returns
        // true, because every item is skipped.
        if (Selection.objects.Length > 0)
        {
            shouldEnable = true;
            foreach (Object obj in Selection.objects)
            {
                string assetPath = AssetDatabase.GetAssetPath(obj);
                if (Directory.Exists(assetPath))
                {
                    continue;
                }
                else if (assetPath.Length > 0)
                {
                    continue;
                }
                else
                {
                    // Scene selections are cast straight to GameObject here.
                    GameObject go = (GameObject)obj;
                    ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
                    if (particleSystem == null)
                    {
                        shouldEnable = false;
                        break;
                    }

                    //looks through all parents to find a particle
                    for(Transform p = go.transform.parent; p != null; p = p.parent)
                    {
                        ParticleSystem particleSys = p.gameObject.GetComponent<ParticleSystem>();
                        if (particleSys)
                        {
                            shouldEnable = false;
                            break;
                        }
                    }
                }
            }
        }
        return shouldEnable;
    }

    public static bool IsThisGameObjectInSelectionList(GameObject gameObject)
    {
        bool isInList = false;

        if (Selection.objects.Length > 0)
        {
            foreach (Object obj in Selection.objects)
            {
                string assetPath = AssetDatabase.GetAssetPath(obj);
                if (Directory.Exists(assetPath))
                {
                    continue;
                }
                else if (assetPath.Length > 0)
                {
                    continue;
                }
                else
                {
                    // Only scene objects are compared; a matching asset never counts as being in
                    // the list.
                    GameObject go = (GameObject)obj;
                    if(go == gameObject)
                    {
                        isInList = true;
                    }
                }
            }
        }
        return isInList;
    }

    public static Texture GetMiniThumbnail(Object obj)
    {
        return AssetPreview.GetMiniThumbnail(obj);
    }
}
