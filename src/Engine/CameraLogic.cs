using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A behaviour of a camera: each frame it works out its output data (the camera's pose, the
    /// listener's pose and the lens). The camera manager makes it (OnInitialise), activates it when
    /// a camera switches to it (OnActivate, with the logic it takes over from), updates it while it
    /// drives a camera or a blend, and deactivates it afterwards (OnDeactivate).
    /// </summary>
    public class CameraLogic
    {
        protected CameraLogicData m_data;

        /// <summary>
        /// The object the logic frames, when it follows one.
        /// </summary>
        protected GameDesign.GDObject m_target;

        /// <summary>
        /// Where the logic puts the audio listener; null when it does not place it itself.
        /// </summary>
        protected CameraListenerProperties m_listenerProperties;

        private bool m_isActive;

        /// <summary>
        /// True from the camera manager's activation until its deactivation.
        /// </summary>
        public bool IsActive { get { return m_isActive; } }

        public CameraLogicData Data { get { return m_data; } }

        public GameDesign.GDObject Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public virtual string GetEditorName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Called once when the camera manager makes the logic.
        /// </summary>
        public virtual void OnInitialise()
        {
        }

        public virtual void OnActivate(CameraLogic previousLogic)
        {
        }

        public virtual void OnDeactivate(CameraLogic nextLogic)
        {
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// How fast the camera moves, in units a second; a still camera by default.
        /// </summary>
        public virtual Vector3 GetVelocity()
        {
            return Vector3.zero;
        }

        /// <summary>
        /// The camera manager's activation: the logic is active before OnActivate runs.
        /// </summary>
        internal void Activate(CameraLogic previousLogic)
        {
            m_isActive = true;
            OnActivate(previousLogic);
        }

        internal void Deactivate(CameraLogic nextLogic)
        {
            OnDeactivate(nextLogic);
            m_isActive = false;
        }
    }
}
