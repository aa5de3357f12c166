/*
 * Groups public fields for one GameObject: its name, selection flag, position, a few float
 * settings, and for velocity, clamped velocity and force a float per axis plus a min and max
 * AnimationCurve per axis. The class has no constructor or methods, so every field starts at its
 * default (0, false or null) and is set and read directly.
 */
using UnityEngine;

public class ParticleInfo
{
    public string m_OriginalName;
    public bool m_Selected;
    /// <summary>
    /// These hold references to scene objects rather than copies, so changes made through them
    /// reach the live objects.
    /// </summary>
    public GameObject m_GameObject;
    public GameObject m_ParentGameObject;
    /// <summary>
    /// Vector3 is a struct, so assigning LocalPosition stores a copy of the position.
    /// </summary>
    public Vector3 LocalPosition;
    public float startSize;
    public float gravityModifier;
    public float startSpeed;

    public float ShapeModule_boxX;
    public float ShapeModule_boxY;
    public float ShapeModule_boxZ;
    public float ShapeModule_radius;


    public float VelocityModule_x_scalar;
    public float VelocityModule_y_scalar;
    public float VelocityModule_z_scalar;
    /// <summary>
    /// AnimationCurve is a class, so each curve field is null until assigned and shares its object
    /// with whatever assigned it.
    /// </summary>
    public AnimationCurve VelocityModule_x_minCurve;
    public AnimationCurve VelocityModule_x_maxCurve;
    public AnimationCurve VelocityModule_y_minCurve;
    public AnimationCurve VelocityModule_y_maxCurve;
    public AnimationCurve VelocityModule_z_minCurve;
    public AnimationCurve VelocityModule_z_maxCurve;


    public float ClampVelocityModule_x_scalar;
    public float ClampVelocityModule_y_scalar;
    public float ClampVelocityModule_z_scalar;
    /// <summary>
    /// The magnitude scalar and curves sit beside the per-axis ones, and nothing in this class
    /// records which set applies.
    /// </summary>
    public float ClampVelocityModule_magnitude_scalar;

    public AnimationCurve ClampVelocityModule_x_minCurve;
    public AnimationCurve ClampVelocityModule_x_maxCurve;
    public AnimationCurve ClampVelocityModule_y_minCurve;
    public AnimationCurve ClampVelocityModule_y_maxCurve;
    public AnimationCurve ClampVelocityModule_z_minCurve;
    public AnimationCurve ClampVelocityModule_z_maxCurve;
    public AnimationCurve ClampVelocityModule_magnitude_minCurve;
    public AnimationCurve ClampVelocityModule_magnitude_maxCurve;

    public float ForceModule_x_scalar;
    public float ForceModule_y_scalar;
    public float ForceModule_z_scalar;

    public AnimationCurve ForceModule_x_minCurve;
    public AnimationCurve ForceModule_x_maxCurve;
    public AnimationCurve ForceModule_y_minCurve;
    public AnimationCurve ForceModule_y_maxCurve;
    public AnimationCurve ForceModule_z_minCurve;
    public AnimationCurve ForceModule_z_maxCurve;

}
