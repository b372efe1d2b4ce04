// Stand-in for the Unity engine: Renderer, a data holder (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Draws its object with its materials. The shared materials are the assets it was given; reading
    /// material or materials gives this renderer its own copies, made once and kept.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] m_sharedMaterials = new Material[0];
        private Material[] m_instances = new Material[0];

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        /// <summary>The first shared material, or null when there is none.</summary>
        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set { SetMaterial(0, value); }
        }

        /// <summary>A copy of the array; setting it replaces every slot.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set
            {
                m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                m_instances = new Material[m_sharedMaterials.Length];
            }
        }

        /// <summary>
        /// This renderer's own copy of the first material, "&lt;name&gt; (Instance)", made on the first
        /// get; later gets return the same copy. A set gives the shared material, copied on the next get.
        /// </summary>
        public Material material
        {
            get { return Instance(0); }
            set { SetMaterial(0, value); }
        }

        /// <summary>
        /// A new array holding this renderer's own copy of each material, each copy made on the first
        /// get and the same objects returned later.
        /// </summary>
        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_sharedMaterials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Instance(i);
                }
                return result;
            }
        }

        private Material Instance(int index)
        {
            if (index >= m_sharedMaterials.Length)
            {
                return null;
            }
            Material shared = m_sharedMaterials[index];
            if (shared == null)
            {
                return null;
            }
            if (!ReferenceEquals(m_instances[index], shared))
            {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_sharedMaterials[index] = copy;
                m_instances[index] = copy;
            }
            return m_instances[index];
        }

        private void SetMaterial(int index, Material value)
        {
            if (index >= m_sharedMaterials.Length)
            {
                System.Array.Resize(ref m_sharedMaterials, index + 1);
                System.Array.Resize(ref m_instances, index + 1);
            }
            m_sharedMaterials[index] = value;
            m_instances[index] = null;
        }
    }
}
