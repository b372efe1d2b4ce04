using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The plane a laser beam is drawn on. The beam runs along its object's local Z from 0 to 1
    /// (the object is placed at the muzzle, turned along the beam and stretched to its length);
    /// before each render the plane is turned about the beam to face the camera that draws it.
    /// </summary>
    public class GDLaserBillboardedPlane
    {
        private readonly Transform m_transform;
        private readonly GDLaserRenderData m_renderData;
        private readonly GDLaserBillboardedPlaneData m_settings;
        private readonly Mesh m_mesh;
        private readonly Vector3[] m_corners = new Vector3[4];
        private float m_textureLength;
        private Camera m_camera;

        /// <summary>
        /// The mesh goes to the object's MeshFilter (added if missing), and the render data's
        /// material to its renderer. The gameplay data is not needed to draw the plane.
        /// </summary>
        public GDLaserBillboardedPlane(GameObject gameObject, GDLaserGameplayData gameplayData, GDLaserRenderData renderData, GDLaserBillboardedPlaneData settings)
        {
            m_transform = gameObject.transform;
            m_renderData = renderData;
            m_settings = settings;
            m_mesh = new Mesh();
            MeshFilter filter = gameObject.GetComponent<MeshFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            filter.sharedMesh = m_mesh;
            Renderer renderer = gameObject.GetComponent<Renderer>();
            if (renderer != null && renderData.Material != null)
            {
                renderer.sharedMaterial = renderData.Material;
            }
        }

        /// <summary>
        /// The world corners of the plane as last prepared: both sides of the start, then of the end.
        /// </summary>
        public Vector3[] Corners { get { return m_corners; } }

        /// <summary>
        /// How many times the texture repeats along the beam as last prepared.
        /// </summary>
        public float TextureLength { get { return m_textureLength; } }

        /// <summary>
        /// The camera the plane was last prepared for, or null.
        /// </summary>
        public Camera Camera { get { return m_camera; } }

        public Mesh Mesh { get { return m_mesh; } }

        /// <summary>
        /// For the camera about to draw (Camera.current): the plane spans the beam, as wide as the
        /// render data says, across the direction to the camera; the mesh's bounds hold it.
        /// </summary>
        public void PrepareRender()
        {
            Camera camera = Camera.current;
            if (camera == null)
            {
                return;
            }
            Vector3 start = m_transform.position;
            Vector3 end = m_transform.TransformPoint(Vector3.forward);
            Vector3 axis = end - start;
            Vector3 toCamera = camera.transform.position - (start + end) * 0.5f;
            Vector3 side = Vector3.Cross(axis, toCamera);
            if (side.sqrMagnitude < Vector3.kEpsilon)
            {
                // Seen along the beam: any side will do.
                side = m_transform.rotation * Vector3.right;
            }
            side = side.normalized * (m_renderData.Width * 0.5f);
            m_corners[0] = start - side;
            m_corners[1] = start + side;
            m_corners[2] = end - side;
            m_corners[3] = end + side;
            m_textureLength = axis.magnitude / m_settings.TileLength;

            Bounds bounds = new Bounds(m_transform.InverseTransformPoint(m_corners[0]), Vector3.zero);
            for (int i = 1; i < m_corners.Length; ++i)
            {
                bounds.Encapsulate(m_transform.InverseTransformPoint(m_corners[i]));
            }
            m_mesh.bounds = bounds;
            m_camera = camera;
        }

        public void OnDestroy()
        {
            Object.Destroy(m_mesh);
        }
    }
}
