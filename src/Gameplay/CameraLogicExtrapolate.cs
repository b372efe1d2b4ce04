/*
 * Keeps the camera moving after another logic hands over control: on activation it takes that
 * logic's camera data and velocity, then each Update decays the velocity and moves the position by
 * it.
 */
using UnityEngine;
using Engine;
using GameDesign;

namespace Gameplay
{
    public class CameraLogicExtrapolate : CameraLogic
    {
        private float m_dampening;
        private Vector3 m_velocity;

        public CameraLogicExtrapolate() {}

        public float Dampening { get { return m_dampening; } set { m_dampening = value; } }

        public override void OnActivate(CameraLogic previousLogic)
        {
            // Takes the previous logic's camera data and velocity as its starting state, so
            // previousLogic must not be null.
            m_data = previousLogic.Data;
            m_velocity = previousLogic.GetVelocity();
        }

        public override void Update()
        {
            // With Dampening 2 and a frame time of 0.1, the scalar is 0.8. The clamp keeps it from
            // going negative when Dampening × deltaTime is greater than 1.
            float scalar = Mathf.Clamp01(1.0f - Dampening * Time.deltaTime);
            m_velocity = m_velocity * scalar;

            GenericTransform transform = m_data.Transform;
            transform.Position = transform.Position + m_velocity * Time.deltaTime;
            m_data.Transform = transform;
        }

        public override Vector3 GetVelocity() { return m_velocity; }
    }
}
