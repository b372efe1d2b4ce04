/*
 * The chase logic has three steps. OnInitialise fixes the lens and listener settings, OnActivate
 * snaps the camera to the desired spot, and Update eases toward that spot each frame while
 * recording the per-second velocity that GetVelocity returns. DesiredPosition and Place both read
 * the target's cached pose, and Place writes the view and audio transforms into m_data.
 */
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// A player's camera: it follows its target (the entrant's vehicle) from behind and above,
    /// easing toward the place behind the vehicle's heading and looking at its centre. The listener
    /// sits between the vehicle and the camera.
    /// </summary>
    public class CameraLogicChase : CameraLogic
    {
        private const float c_distance = 8.0f;
        private const float c_height = 3.0f;
        /// <summary>
        /// The rate, per second, of the exponential ease in Update.
        /// </summary>
        private const float c_followRate = 5.0f;
        private const float c_fieldOfView = 60.0f;
        private const float c_nearClip = 0.3f;
        private const float c_farClip = 1000.0f;

        private Vector3 m_velocity;

        public override void OnInitialise()
        {
            m_listenerProperties = GameAssetSystem.GetAsset<CameraProperties>().ListenerProperties;
            m_data.FieldOfView = c_fieldOfView;
            m_data.NearClip = c_nearClip;
            m_data.FarClip = c_farClip;
            m_data.Transform = GenericTransform.Identity;
            m_data.AudioTransform = GenericTransform.Identity;
        }

        /// <summary>
        /// Starts right behind the target.
        /// </summary>
        public override void OnActivate(CameraLogic previousLogic)
        {
            // Zeroed so that a switch of logic does not report the previous motion. With no
            // target, the camera keeps its current transform.
            m_velocity = Vector3.zero;
            if (m_target != null)
            {
                Place(DesiredPosition());
            }
        }

        public override void Update()
        {
            // Also skips paused frames, where a delta of zero would divide by zero below.
            if (m_target == null || Time.deltaTime <= 0f)
            {
                return;
            }
            Vector3 previous = m_data.Transform.Position;
            // Using 1 - exp(-rate * dt) makes the ease independent of frame rate. At 60 fps each
            // frame closes about 8% of the gap, and two such frames close about 15.35%, the same
            // as one 30 fps frame.
            Vector3 position = Vector3.Lerp(previous, DesiredPosition(), 1f - Mathf.Exp(-c_followRate * Time.deltaTime));
            m_velocity = (position - previous) / Time.deltaTime;
            Place(position);
        }

        public override Vector3 GetVelocity()
        {
            return m_velocity;
        }

        private Vector3 DesiredPosition()
        {
            Vector3 forward = m_target.CachedForward;
            // Flattening ignores the vehicle's pitch. If the vehicle points straight up or down,
            // the flattened vector is zero, Vector3.Normalize returns zero, and the camera sits 3
            // units above it. A vehicle at the origin facing +z gives (0, 3, -8).
            forward.y = 0f;
            forward = Vector3.Normalize(forward);
            return m_target.CachedPosition - forward * c_distance + Vector3.up * c_height;
        }

        private void Place(Vector3 position)
        {
            Vector3 focus = m_target.CachedCentre;
            m_data.Transform.Position = position;
            m_data.Transform.Rotation = Quaternion.LookRotation(focus - position);
            m_data.AudioTransform = m_data.Transform;
            // The factor places the listener on the line from the focus to the camera: 0 puts it
            // at the focus, 1 at the camera and 0.5 halfway between.
            m_data.AudioTransform.Position = focus + (position - focus) * m_listenerProperties.GroundToCameraFactor;
        }
    }
}
