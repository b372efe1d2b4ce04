using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The runtime of a laser weapon. While active it keeps a beam from its muzzle along the
    /// muzzle's forward, cut where something the laser collides with stops it, and hits the target
    /// it touches at the laser's hit rate. The beam is drawn by a child object (its plane and
    /// particles), shown only while the laser is active.
    /// </summary>
    public class GDProjectileSystemLaserComponent : GDProjectileSystemComponent
    {
        private GDProjectileSystemLaser m_laserAsset = null;
        private GameObject m_beamObject = null;
        private GDLaserBeamComponent m_beam = null;
        private GDLaserParticleComponent m_particles = null;
        private readonly RaycastHit[] m_hits = new RaycastHit[16];
        private float m_beamLength = 0.0f;

        /// <summary>
        /// Time until the next hit may land; 0 when one may land now.
        /// </summary>
        private float m_hitTimer = 0.0f;

        /// <summary>
        /// Set once, after <see cref="GDProjectileSystemComponent.Weapon"/>: it finds the nodes and
        /// makes the hidden beam object, drawn as the weapon's laser render data says.
        /// </summary>
        public override GDProjectileSystem ProjectileSystemAsset
        {
            get { return m_projectileSystemAsset; }
            set
            {
                m_projectileSystemAsset = value;
                m_laserAsset = (GDProjectileSystemLaser)value;
                InitialiseNodes();

                GDLaserRenderData renderData = m_weapon.LaserRenderData != null ? m_weapon.LaserRenderData : new GDLaserRenderData();
                m_beamObject = new GameObject(gameObject.name + " Laser");
                m_beamObject.transform.SetParent(transform, false);
                m_beamObject.AddComponent<MeshRenderer>();
                m_beam = m_beamObject.AddComponent<GDLaserBeamComponent>();
                m_beam.Initialise(m_laserAsset.LaserProperties, renderData);
                m_particles = m_beamObject.AddComponent<GDLaserParticleComponent>();
                m_particles.Initialise(m_laserAsset.LaserProperties, renderData);
                m_beamObject.SetActive(false);
            }
        }

        /// <summary>
        /// A beam reaches at once.
        /// </summary>
        public override float ProjectileSpeed
        {
            get { return float.PositiveInfinity; }
        }

        public GDLaserBeamComponent Beam { get { return m_beam; } }
        public GDLaserParticleComponent Particles { get { return m_particles; } }

        /// <summary>
        /// The length of the beam this frame: to what stops it, else the laser's range.
        /// </summary>
        public float BeamLength { get { return m_beamLength; } }

        /// <summary>
        /// The beam shows; the asset's OnStartFiring runs.
        /// </summary>
        public override void Activate()
        {
            if (!m_isActive)
            {
                base.Activate();
                m_beamObject.SetActive(true);
                GDContext context = m_weapon.GetWeaponContext();
                m_projectileSystemAsset.OnStartFiring.Execute(ref context);
            }
        }

        /// <summary>
        /// The beam goes; the asset's OnStopFiring runs.
        /// </summary>
        public override void Deactivate()
        {
            if (m_isActive)
            {
                base.Deactivate();
                m_beamObject.SetActive(false);
                m_beamLength = 0.0f;
                GDContext context = m_weapon.GetWeaponContext();
                m_projectileSystemAsset.OnStopFiring.Execute(ref context);
            }
        }

        public override void OnDestroyComponent()
        {
            if (m_beamObject != null)
            {
                Object.Destroy(m_beamObject);
                m_beamObject = null;
            }
        }

        /// <summary>
        /// The frame's update, after the weapon's: the turret turns toward the aim, then an active
        /// laser casts its beam and hits what it touches.
        /// </summary>
        public override void UpdateComponent()
        {
            Vector3 aimingDirection;
            Vector3 targettingDirection;
            bool isTargettingDirectionValid;
            UpdateDirections(m_self.CachedForward, ProjectileSpeed, out aimingDirection, out targettingDirection, out isTargettingDirectionValid);
            bool isShootingAngleValid;
            UpdateNodesRotation(aimingDirection, targettingDirection, isTargettingDirectionValid, out isShootingAngleValid);
            m_hitTimer -= GameTime.DeltaTime;
            if (m_isActive)
            {
                UpdateBeam();
            }
            if (m_hitTimer < 0.0f)
            {
                m_hitTimer = 0.0f;
            }
        }

        /// <summary>
        /// Casts from the muzzle up to the range against the laser's layers, the carrier left out;
        /// the beam object spans to the nearest hit. A touched object that passes the filter is hit
        /// when the hit rate allows: OnHitTarget runs with it as CurrentTarget at the touch point.
        /// </summary>
        private void UpdateBeam()
        {
            GDLaserGameplayData laser = m_laserAsset.LaserProperties;
            Transform muzzle = m_muzzleNodes[0].Transform;
            Vector3 start = muzzle.position;
            Vector3 direction = muzzle.rotation * Vector3.forward;
            int count = laser.Radius > 0.0f
                ? Physics.SphereCastNonAlloc(start, laser.Radius, direction, m_hits, laser.Range, laser.CollideWith)
                : Physics.RaycastNonAlloc(start, direction, m_hits, laser.Range, laser.CollideWith);
            GDObject touched;
            bool isOtherOwner;
            int closest = m_hits.GetClosestIndex(count, m_self, 0.0f, out touched, out isOtherOwner);
            m_beamLength = closest >= 0 ? m_hits[closest].distance : laser.Range;

            Transform beam = m_beamObject.transform;
            beam.position = start;
            beam.rotation = Quaternion.LookRotation(direction);
            float parentScale = transform.lossyScale.z;
            beam.localScale = new Vector3(1.0f, 1.0f, parentScale != 0.0f ? m_beamLength / parentScale : m_beamLength);

            if (touched != null && m_hitTimer <= 0.0f && (laser.TargetFilter == null || laser.TargetFilter.TestObject(touched, m_self)))
            {
                GDContext context = m_weapon.GetWeaponContext();
                context.CurrentTarget = touched;
                context.CurrentPosition = m_hits[closest].point;
                laser.OnHitTarget.Execute(ref context);
                if (laser.HitsPerSecond > 0.0f)
                {
                    m_hitTimer += 1.0f / laser.HitsPerSecond;
                }
            }
        }
    }
}
