using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// One projectile of a pool: the flight logic that the projectile data's logic data makes,
    /// and the gameplay data's attached prefab, which follows it while it flies.
    /// </summary>
    public class GDProjectile
    {
        private readonly GDProjectileLogic m_logic;
        private GameObject m_attachedFX;

        public GDProjectile(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileData data, IGDProjectileEventReceiver eventReceiver)
        {
            m_logic = data.LogicData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
            if (gameplayData.AttachedFXPrefab != null)
            {
                m_attachedFX = Object.Instantiate(gameplayData.AttachedFXPrefab);
                m_attachedFX.SetActive(false);
            }
        }

        public GDProjectileLogic Logic { get { return m_logic; } }

        /// <summary>
        /// The copy of the gameplay data's attached prefab, or null; shown while the projectile flies.
        /// </summary>
        public GameObject AttachedFX { get { return m_attachedFX; } }

        public EProjectileState State { get { return m_logic.State; } }

        public void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
        {
            m_logic.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);
            if (m_attachedFX != null)
            {
                PlaceAttachedFX();
                m_attachedFX.SetActive(true);
            }
        }

        public void Update()
        {
            m_logic.Update();
        }

        /// <summary>
        /// Once the logic has moved: the attached prefab follows the projectile, and is hidden
        /// when it is dead.
        /// </summary>
        public void LateUpdate()
        {
            if (m_attachedFX == null)
            {
                return;
            }
            if (m_logic.State == EProjectileState.Dead)
            {
                m_attachedFX.SetActive(false);
            }
            else
            {
                PlaceAttachedFX();
            }
        }

        /// <summary>
        /// Ends the flight at once, with no event.
        /// </summary>
        public void Reset()
        {
            m_logic.Reset();
            if (m_attachedFX != null)
            {
                m_attachedFX.SetActive(false);
            }
        }

        public void OnDestroy()
        {
            m_logic.OnDestroy();
            if (m_attachedFX != null)
            {
                Object.Destroy(m_attachedFX);
                m_attachedFX = null;
            }
        }

        /// <summary>
        /// At the projectile, facing the way it flies (or as it was when it stands still).
        /// </summary>
        private void PlaceAttachedFX()
        {
            Transform fxTransform = m_attachedFX.transform;
            fxTransform.position = m_logic.Position;
            Vector3 velocity = m_logic.Velocity;
            if (velocity.sqrMagnitude > 0.0f)
            {
                fxTransform.rotation = Quaternion.LookRotation(velocity);
            }
        }
    }
}
