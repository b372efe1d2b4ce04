using Engine;
using Gameplay;
using UnityEngine;

/// <summary>
/// The level intro's camera: it circles the local lead's vehicle (or the level's origin when there
/// is none), raised and looking at it, at a steady pace from the start of the sequence.
/// </summary>
public class CameraLogicOrbitalIntro : CameraLogicIntro
{
    private const float c_radius = 15.0f;
    private const float c_height = 6.0f;
    private const float c_degreesPerSecond = 20.0f;
    private const float c_fieldOfView = 60.0f;
    private const float c_nearClip = 0.3f;
    private const float c_farClip = 1000.0f;

    private Vector3 m_centre;
    private float m_angle;

    public CameraLogicOrbitalIntro()
    {
    }

    public override void OnInitialise()
    {
        m_data.FieldOfView = c_fieldOfView;
        m_data.NearClip = c_nearClip;
        m_data.FarClip = c_farClip;
        Place();
    }

    /// <summary>
    /// The orbit starts afresh around the local lead's vehicle.
    /// </summary>
    public override void StartIntroSequence()
    {
        m_angle = 0.0f;
        GameDesign.GDEntrantObject lead = EntrantSystem.Instance().LocalLeadEntrant;
        m_target = lead != null ? lead.Vehicle : null;
        m_centre = m_target != null ? m_target.CachedCentre : Vector3.zero;
        Place();
    }

    public override void Update()
    {
        m_angle += c_degreesPerSecond * Time.deltaTime;
        Place();
    }

    private void Place()
    {
        Vector3 position = m_centre + VectorUtils.CreateUnitVectorInZXPlane(m_angle) * c_radius + Vector3.up * c_height;
        m_data.Transform = new GenericTransform(position, Quaternion.LookRotation(m_centre - position), Vector3.one);
        m_data.AudioTransform = m_data.Transform;
    }
}
