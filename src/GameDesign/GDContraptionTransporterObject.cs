using System.Collections.Generic;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// A contraption that carries the objects coming into its trigger (those its asset's filter
    /// lets through), each with a transporter of its own that it steps each physics step until the
    /// object is released. With synchronised motion, the waiting objects all start moving when
    /// the start delay after the first of them has passed, their ejections staggered by their
    /// order of entry.
    /// </summary>
    public class GDContraptionTransporterObject : GDContraptionObject, IGDModificationActor
    {
        private readonly List<GDTransporter> m_transporters = new List<GDTransporter>();
        private bool m_isSynchronisingMotion;
        private float m_synchronisedStartCountdownTimer;

        public GDContraptionTransporter GetTransporterAsset()
        {
            return ContraptionAsset as GDContraptionTransporter;
        }

        public GDTransporter GetTransporter(GDObject obj)
        {
            for (int i = 0; i < m_transporters.Count; ++i)
            {
                if (m_transporters[i].Object == obj)
                {
                    return m_transporters[i];
                }
            }
            return null;
        }

        protected override void OnObjectEnter(GDObject obj)
        {
            GDContraptionTransporter asset = GetTransporterAsset();
            if (GetTransporter(obj) != null || !CanTransport(obj, asset.TransportableObjectsFilter))
            {
                return;
            }
            GDContext context = Context;
            context.CurrentAggressor = obj;
            context.CurrentObject = obj;
            asset.OnEnterTriggerLocal.Execute(ref context);

            GDTransporter transporter = asset.CreateTransporter();
            transporter.Initialise(this);
            m_transporters.Add(transporter);
            transporter.StartTransportation(obj);
            if (asset.SynchroniseMotion && !m_isSynchronisingMotion)
            {
                m_isSynchronisingMotion = true;
                m_synchronisedStartCountdownTimer = asset.StartMotionDelay;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (m_isSynchronisingMotion)
            {
                m_synchronisedStartCountdownTimer -= UnityEngine.Time.fixedDeltaTime;
                if (m_synchronisedStartCountdownTimer <= 0.0f)
                {
                    StartSynchronisedMotion();
                }
            }
            for (int i = 0; i < m_transporters.Count; ++i)
            {
                // An object destroyed on the way is dropped with its transporter.
                if (m_transporters[i].IsActive && m_transporters[i].Object.IsValid)
                {
                    m_transporters[i].FixedUpdateTransportation();
                }
            }
            m_transporters.RemoveAll(transporter => !transporter.IsActive || !transporter.Object.IsValid);
        }

        private void StartSynchronisedMotion()
        {
            m_isSynchronisingMotion = false;
            float stagger = GetTransporterAsset().EjectionStaggerDelay;
            int started = 0;
            for (int i = 0; i < m_transporters.Count; ++i)
            {
                if (m_transporters[i].IsWaitingOnSync)
                {
                    m_transporters[i].StartMotion(GameTime.Time, stagger * started);
                    ++started;
                }
            }
        }

        /// <summary>
        /// Whether the filter (none lets everything through) keeps the object, judged from this
        /// contraption's context.
        /// </summary>
        private bool CanTransport(GDObject obj, GDObjectFilter filter)
        {
            if (filter == null)
            {
                return true;
            }
            List<GDObject> candidates = GDModule.Instance().AcquireGDObjectList(1);
            candidates.Add(obj);
            GDContext context = Context;
            context.CurrentObject = obj;
            filter.ApplyFilter(candidates, ref context);
            bool kept = candidates.Count > 0;
            GDModule.Instance().ReleaseGDObjectList(candidates);
            return kept;
        }
    }
}
