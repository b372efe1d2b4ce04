/*
 * Moves an object along a spline at constant speed: the serialized asset holds the spline prefab,
 * speed and attachment settings and creates a per-use instance. The instance starts at a random
 * distance along the prefab's SplineComponent, advances it by Speed times frame time in Update,
 * and samples position and tangent at that distance for transform and velocity queries. Both
 * queries then attach the result to a selected object or its named model node, either fully
 * relative to it or offset by its position only.
 */
namespace GameDesign
{
    using UnityEngine;

    public class GDLocatorSplineFollower : GDLocator
    {
        public GDObjectSelectorSingle AttachTo { get { return m_attachTo; } }
        public GDTransformType TransformType { get { return m_transformType; } }
        public string ModelNode { get { return m_modelNode; } }
        public GameObject SplinePrefab { get { return m_splinePrefab; } }
        public float Speed { get { return m_speed; } }
        public bool ApplyRotation { get { return m_applyRotation; } }

        [SerializeField]
        private GDTransformType m_transformType;

        [SerializeField]
        private GameObject m_splinePrefab;

        [SerializeField]
        private GDObjectSelectorSingle m_attachTo = GDObjectSelectorSingle.Owner;

        [SerializeField]
        private string m_modelNode = string.Empty;

        [SerializeField]
        private float m_speed = 1;

        [SerializeField]
        private bool m_applyRotation = true;

        /// <summary>
        /// Each call returns a fresh instance, so every user keeps its own distance along the
        /// spline.
        /// </summary>
        public override GDLocatorInstance CreateInstance()
        {
            return new GDLocatorSplineFollowerInstance(this);
        }
    }

    public class GDLocatorSplineFollowerInstance : GDLocatorInstance
    {
        private GDLocatorSplineFollower m_locatorAsset;
        private float m_currentDistance;
        private Engine.SplineComponent m_spline;

        public GDLocatorSplineFollowerInstance(GDLocatorSplineFollower locatorAsset)
        {
            m_locatorAsset = locatorAsset;

            // The component is read from the prefab asset itself; GetLength bounds the random
            // start here and in Reset.
            m_spline = m_locatorAsset.SplinePrefab.GetComponent<Engine.SplineComponent>();
            // Randomize starting point
            m_currentDistance = Random.Range(0, m_spline.GetLength());
        }

        public override void Reset()
        {
            m_currentDistance = Random.Range(0, m_spline.GetLength());
        }

        public override bool Update()
        {
            base.Update();

            // Speed is in spline distance units per second, scaled by frame time.
            m_currentDistance += m_locatorAsset.Speed * Time.deltaTime;

            return true;
        }

        public override Engine.GenericTransform GetTransform(ref GDContext context, out bool isTransformValid)
        {
            // Starts from the spline's own transform; Position is always replaced, rotation only
            // when ApplyRotation is set.
            Engine.GenericTransform transform = new Engine.GenericTransform(m_spline.transform);
            transform.Position = m_spline.GetPosition(m_currentDistance);

            if (m_locatorAsset.ApplyRotation)
            {
                Vector3 tangent = m_spline.GetTangent(m_currentDistance);
                transform.Rotation = Quaternion.LookRotation(tangent, m_spline.Transform.up);
            }

            GDObject objectToAttachTo = context.SelectObject(m_locatorAsset.AttachTo);
            if(objectToAttachTo != null)
            {
                Transform parent;
                ModelNode modelNode = objectToAttachTo.GetModelNode(m_locatorAsset.ModelNode);
                if (modelNode != null)
                {
                    parent = modelNode.Transform;
                }
                else
                {
                    parent = objectToAttachTo.Transform;
                }

                // Relative treats the sample as local to the parent, so the parent's rotation and
                // scale apply; otherwise only its position is added, so parent at (10,0,0) and
                // sample (1,0,0) give (11,0,0).
                if (m_locatorAsset.TransformType == GDTransformType.Relative)
                {
                    transform.Position = parent.TransformPoint(transform.Position);
                    transform.Rotation = parent.rotation * transform.Rotation;
                }
                else
                {
                    transform.Position += parent.position;
                }
            }

            isTransformValid = true;
            return transform;
        }

        public override Vector3 GetVelocity(ref GDContext context, out bool isVelocityValid)
        {
            // Velocity is the tangent scaled by Speed; in Relative mode TransformDirection rotates
            // it into the parent's frame without scaling, and the attached object's velocity is
            // added unless it is this object.
            Vector3 velocity = m_spline.GetTangent(m_currentDistance) * m_locatorAsset.Speed;

            GDObject objectToAttachTo = context.SelectObject(m_locatorAsset.AttachTo);
            if (objectToAttachTo != null && objectToAttachTo != m_self)
            {
                Transform parent;
                ModelNode modelNode = objectToAttachTo.GetModelNode(m_locatorAsset.ModelNode);
                if (modelNode != null)
                {
                    parent = modelNode.Transform;
                }
                else
                {
                    parent = objectToAttachTo.Transform;
                }
                
                if (m_locatorAsset.TransformType == GDTransformType.Relative)
                {
                    velocity = parent.TransformDirection(velocity);
                }

                velocity += objectToAttachTo.GetVelocity();
            }

            isVelocityValid = true;
            return velocity;
        }
    }
}
