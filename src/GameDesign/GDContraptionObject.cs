using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A contraption of a level, run from its asset. It is active while its status is Active
    /// (ActivateObject and DeactivateObject actions switch it); one not set to start active is
    /// made inactive when it starts. Each physics step it notices its activation and the objects
    /// that come into its triggers while active (those inside when it is activated count as
    /// coming in).
    /// </summary>
    public class GDContraptionObject : GDObject
    {
        [SerializeField]
        private GDContraption m_contraption;

        [SerializeField]
        private bool m_startActive = true;

        private bool m_isActive;
        private readonly List<GDObject> m_objectsInside = new List<GDObject>();
        private readonly List<GDObject> m_previouslyInside = new List<GDObject>();

        public GDContraption ContraptionAsset { get { return m_contraption; } }

        /// <summary>
        /// The objects in the triggers, as noticed at the last physics step (none while inactive).
        /// </summary>
        protected List<GDObject> ObjectsInside { get { return m_objectsInside; } }

        protected bool IsActive { get { return m_isActive; } }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        protected virtual void OnObjectEnter(GDObject obj)
        {
        }

        protected virtual void Start()
        {
            if (!m_startActive)
            {
                GDContext context = Context;
                SetStatus(GDObjectStatus.Inactive, ref context);
            }
        }

        protected virtual void FixedUpdate()
        {
            bool active = Status == GDObjectStatus.Active;
            if (active != m_isActive)
            {
                m_isActive = active;
                if (active)
                {
                    OnActivated();
                }
                else
                {
                    m_objectsInside.Clear();
                    OnDeactivated();
                }
            }
            if (!m_isActive)
            {
                return;
            }
            m_previouslyInside.Clear();
            m_previouslyInside.AddRange(m_objectsInside);
            m_objectsInside.Clear();
            List<GDObject> intersecting = Context.IntersectingObjects;
            for (int i = 0; i < intersecting.Count; ++i)
            {
                GDObject obj = intersecting[i];
                if (obj != null && obj.IsValid)
                {
                    m_objectsInside.Add(obj);
                    if (!m_previouslyInside.Remove(obj))
                    {
                        OnObjectEnter(obj);
                    }
                }
            }
        }
    }
}
