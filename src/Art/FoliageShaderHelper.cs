/*
 * Drives a per-object wind sway by writing shader values to this renderer's own material. Awake
 * takes the renderer's material, which in Unity gives this renderer its own copy, and stores a
 * noise-based time offset on it once. Update then writes a dynamic magnitude each frame: a sine
 * sway plus an occasional gust term, capped at a maximum. OnDestroy destroys that copied material.
 */
using UnityEngine;

namespace Art
{
    public class FoliageShaderHelper : MonoBehaviour
    {
        private const string c_timesOffsetName = "_TimeOffset";
        private const string c_dynamicMagnitudeName = "_DynamicMagnitude";

        private const float PI_OVER_TWO = Mathf.PI / 2f;

        private Material m_foliageMaterial;

        [SerializeField]
        private float m_maxDynamicManitude = 2.0f;
        [SerializeField]
        private float m_baseDynamicManitude = 1.0f;
        [SerializeField]
        private float m_gustCascadeScalar = 0.01f;
        [SerializeField]
        private float m_gustDurationScalar = 0.9f;
        [SerializeField]
        private float m_gustIntensity = 0.5f;
        [SerializeField]
        private float m_gustFrequency = .125f;
        [SerializeField]
        private float m_gustModifierFrequency = 2.0f;
      
        private void Awake()
        {
            Renderer renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                m_foliageMaterial = renderer.material;
                if (m_foliageMaterial != null)
                {
                    // Dividing the world X and Z by 10 makes nearby objects get similar Perlin
                    // values, so the sway phase changes smoothly across space rather than being in
                    // lockstep.
                    float timeOffset = Mathf.PerlinNoise(transform.position.x / 10.0f, transform.position.z / 10.0f);
                    m_foliageMaterial.SetVector(c_timesOffsetName, new Vector4(timeOffset, 0.0f, timeOffset, 0.0f));
                }
            }
        }

        void Update()
        {
            if (m_foliageMaterial != null)
            {
                // Base sway/dynamic motion
                float dynamicMagnitude = Mathf.Sin(gameObject.transform.position.x + Time.fixedTime) * m_baseDynamicManitude;

                // Get gust modifier
                float gustModifier = Mathf.Sin((gameObject.transform.position.z * m_gustCascadeScalar) + (Time.fixedTime * m_gustFrequency));
                // Only the top of the gust sine counts as a gust; for example, with a duration
                // scalar of 0.9, a modifier of 0.95 gives (0.95 - 0.9) / 0.1 = 0.5, and anything
                // at or below 0.9 gives 0.
                float gustScalar = Mathf.Clamp((gustModifier - m_gustDurationScalar) / (1 - m_gustDurationScalar), 0, 1);

                // Add gusts
                dynamicMagnitude += Mathf.Sin(gustScalar * PI_OVER_TWO) * Mathf.Sin(gustScalar * Mathf.PI * m_gustModifierFrequency) * m_gustIntensity;
                    // Only the upper bound is enforced, so the base sine can still push the value
                    // down to minus the base magnitude.
                    if (dynamicMagnitude > m_maxDynamicManitude)
                    {
                        dynamicMagnitude = m_maxDynamicManitude;
                    }

                // Final result
                m_foliageMaterial.SetFloat(c_dynamicMagnitudeName, dynamicMagnitude);
            }
        }

        private void OnDestroy()
        {
            Destroy(m_foliageMaterial);
        }
    }
}
