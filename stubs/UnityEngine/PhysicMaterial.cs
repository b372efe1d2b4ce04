// Stand-in for the Unity engine: PhysicMaterial (surface settings of a collider, kept as set; nothing is simulated).
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        /// <summary>
        /// The collider whose own copy this is (see <see cref="Collider.material"/>).
        /// </summary>
        internal Collider m_owner;

        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;

        public PhysicMaterial()
        {
        }

        internal PhysicMaterial(PhysicMaterial source)
        {
            name = source.name + " (Instance)";
            bounciness = source.bounciness;
            dynamicFriction = source.dynamicFriction;
        }
    }
}
