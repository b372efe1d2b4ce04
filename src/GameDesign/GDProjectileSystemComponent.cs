/*
 * Base for components that turn a weapon's turret nodes toward where it aims. Once Weapon and
 * ProjectileSystemAsset are set, InitialiseNodes resolves the muzzle nodes and the horizontally
 * and vertically rotating nodes, and wraps any animated node in a new parent. Each frame a
 * subclass can pass its current direction to UpdateDirections to get aiming and target directions.
 * It then hands those to UpdateNodesRotation, which tracks while active and otherwise eases or
 * snaps the nodes back to their rest pose. The yaw in m_horizontalAngle carries over between
 * frames so the turning speed can be limited.
 */
using System.Collections.Generic;

using UnityEngine;

using Engine;


namespace GameDesign
{
    /// <summary>
    /// Subclasses supply ProjectileSpeed and OnDestroyComponent. Everything else here is shared
    /// aiming state and helpers.
    /// </summary>
    public abstract class GDProjectileSystemComponent : GDComponent
    {
        public GDWeaponComponent Weapon
        {
            get { return m_weapon; }
            set { m_weapon = value; }
        }

        public abstract override void OnDestroyComponent();

        public virtual GDProjectileSystem ProjectileSystemAsset
        {
            get { return m_projectileSystemAsset; }
            set { m_projectileSystemAsset = value; }
        }

        public abstract float ProjectileSpeed { get; }

        /// <summary>
        /// UpdateNodesRotation reads this. While it is true the nodes follow the aim instead of
        /// recentring.
        /// </summary>
        public bool IsActive
        {
            get { return m_isActive; }
        }

        public virtual void Activate()
        {
            m_isActive = true;
        }
        public virtual void Deactivate()
        {
            m_isActive = false;
        }

        /// <summary>
        /// Returns one more than GDWeaponComponent.UpdateOrder, which places this component's value
        /// directly after the weapon's in the update ordering.
        /// </summary>
        public override int GetUpdateOrder()
        {
            return GDWeaponComponent.UpdateOrder + 1;
        }

        protected GDWeaponComponent m_weapon;
        protected GDProjectileSystem m_projectileSystemAsset = null;
        /// <summary>
        /// Filled by InitialiseNodes. GetMuzzlePosition reads only the first entry.
        /// </summary>
        protected List<ModelNode> m_muzzleNodes = null;
        protected ModelNode m_horizontallyRotatingNode = null;
        protected ModelNode m_verticallyRotatingNode = null;
        /// <summary>
        /// The world rotations of these parents turn world directions into the space each node
        /// rotates in.
        /// </summary>
        protected Transform m_horizontallyRotatingNodeParent = null;
        protected Transform m_verticallyRotatingNodeParent = null;
        /// <summary>
        /// Current yaw in degrees, in the horizontal node's parent space. The rate-limited path
        /// keeps it in 0 to 360, and recentring resets it or reads it back from the node.
        /// </summary>
        protected float m_horizontalAngle = 0.0f;
        /// <summary>
        /// True when one node handles both yaw and pitch. UpdateNodesRotation then uses
        /// UpdateBothRotations.
        /// </summary>
        protected bool m_updateBothAnglesSimultaneously = false;
        protected bool m_isActive = false;
        /// <summary>
        /// Per-instance copy of the asset flag. InitialiseNodes clears it when the weapon has no
        /// targetting.
        /// </summary>
        protected bool m_alwaysRotateToTarget = false;
        /// <summary>
        /// Pitch of DefaultDownAngle degrees about X. It is appended to the vertical node's initial
        /// rotation when the node is at rest.
        /// </summary>
        protected Quaternion m_defaultDownRotation;

        /// <summary>
        /// m_projectileSystemAsset, m_weapon and m_self must be set before this call, because all
        /// three are dereferenced here.
        /// </summary>
        protected void InitialiseNodes()
        {
            m_muzzleNodes = new List<ModelNode>(2);
            int numMuzzleNodesSpecified = m_projectileSystemAsset.MuzzleNodes.Length;
            if (numMuzzleNodesSpecified > 0)
            {
                // Names from the asset are hashed and matched as a set, so a name listed twice is
                // looked up once.
                System.Collections.Generic.HashSet<int> muzzleNodesHashed = new System.Collections.Generic.HashSet<int>();
                for (int i = 0; i < numMuzzleNodesSpecified; ++i)
                {
                    muzzleNodesHashed.Add(HashUtils.HashString(m_projectileSystemAsset.MuzzleNodes[i]));
                }
                m_self.GetModelNodes(muzzleNodesHashed, m_muzzleNodes);
            }
            else
            {
                // When no names are listed, the single muzzle is the component's own ModelNode,
                // which is added if missing.
                var myModelNode = gameObject.GetComponent<ModelNode>();
                if (myModelNode == null)
                {
                    m_muzzleNodes.Add(gameObject.AddComponent<ModelNode>());
                }
                else
                {
                    m_muzzleNodes.Add(myModelNode);
                }
            }

            // If the weapon doesn't target anything, it doesn't make sense to "always" rotate towards anything
            m_alwaysRotateToTarget = m_projectileSystemAsset.AlwaysRotateToTarget;
            if (m_alwaysRotateToTarget && m_weapon.Targetting == null)
            {
                // Only this instance's copy is cleared; the shared asset keeps its setting.
                m_alwaysRotateToTarget = false;
            }

            m_horizontallyRotatingNode = m_self.GetModelNode(m_projectileSystemAsset.HorizontallyRotatingNode);
            m_verticallyRotatingNode = m_self.GetModelNode(m_projectileSystemAsset.VerticallyRotatingNode);
            // One node named for both axes is wrapped only once, and both fields point at the
            // result so yaw and pitch combine on it.
            if (m_verticallyRotatingNode != null && m_horizontallyRotatingNode == m_verticallyRotatingNode)
            {
                m_updateBothAnglesSimultaneously = true;

                m_horizontallyRotatingNode = FixNodeIfAnimated(m_horizontallyRotatingNode, "rotatingNode");
                m_verticallyRotatingNode = m_horizontallyRotatingNode;
            }
            else
            {
                m_horizontallyRotatingNode = FixNodeIfAnimated(m_horizontallyRotatingNode, "horizontallyRotatingNode");
                m_verticallyRotatingNode = FixNodeIfAnimated(m_verticallyRotatingNode, "verticallyRotatingNode");
            }
            // These parents are cached after wrapping. For an animated node this is the parent it
            // had before FixNodeIfAnimated inserted the wrapper.
            if (m_horizontallyRotatingNode != null)
            {
                m_horizontallyRotatingNodeParent = m_horizontallyRotatingNode.Transform.parent;
            }
            if (m_verticallyRotatingNode != null)
            {
                m_verticallyRotatingNodeParent = m_verticallyRotatingNode.Transform.parent;
            }

            // Example: a DefaultDownAngle of 15 gives a 15 degree rotation about X, which tips
            // forward downward.
            m_defaultDownRotation = Quaternion.Euler(m_projectileSystemAsset.DefaultDownAngle, 0.0f, 0.0f);
        }

        /// <summary>
        /// The base version always takes the first muzzle node. Subclasses with several muzzles can
        /// override it.
        /// </summary>
        protected virtual Vector3 GetMuzzlePosition()
        {
            return m_muzzleNodes[0].Transform.position;
        }

        /// <summary>
        /// Both outputs start as currentDirection and are replaced by the weapon's targetting when
        /// there is one. isTargettingDirectionValid is true only when GetTargetDirection reports a
        /// target.
        /// </summary>
        protected void UpdateDirections(Vector3 currentDirection, float projectilePredictionSpeed, out Vector3 aimingDirection, out Vector3 targettingDirection, out bool isTargettingDirectionValid)
        {
            aimingDirection = currentDirection;
            targettingDirection = currentDirection;
            isTargettingDirectionValid = false;
            if (m_weapon != null && m_weapon.Targetting != null)
            {
                m_weapon.Targetting.GetAimingDirection(out aimingDirection);
                isTargettingDirectionValid = m_weapon.Targetting.GetTargetDirection(out targettingDirection);
            }

            // With no valid target the aim is tilted down by DefaultDownAngle. For example, a
            // horizontal aim (0,0,1) at 30 degrees becomes (0,-0.5,0.866), which is still unit
            // length.
            if (!isTargettingDirectionValid && m_projectileSystemAsset.DefaultDownAngle != 0.0f)
            {
                float cos = Mathf.Cos(m_projectileSystemAsset.DefaultDownAngle * Mathf.Deg2Rad);
                float sin = Mathf.Sin(m_projectileSystemAsset.DefaultDownAngle * Mathf.Deg2Rad);
                aimingDirection = aimingDirection * cos + Vector3.down * sin;
            }

            // AimAssistStrength blends from aim to target: 0 keeps the aim, 1 points straight at
            // the target, and 0.5 goes halfway along the arc.
            if (isTargettingDirectionValid)
            {
                aimingDirection = Vector3.Slerp(aimingDirection, targettingDirection, m_projectileSystemAsset.AimAssistStrength);
            }
        }

        /// <summary>
        /// isShootingAngleValid stays true unless RotationShootingThresholdAngle is positive and
        /// the yaw still left to turn exceeds it. For example, 8 degrees remaining against a 5
        /// degree threshold gives false.
        /// </summary>
        protected void UpdateNodesRotation(Vector3 aimingDirection, Vector3 targettingDirection, bool isTargettingDirectionValid, out bool isShootingAngleValid)
        {
            isShootingAngleValid = true;
            
            // AlwaysRotateToTarget dereferences Targetting; InitialiseNodes clears this instance's
            // flag when there is no targetting.
            if (m_isActive || (m_alwaysRotateToTarget && m_weapon.Targetting.CurrentTarget != null))
            {
                // A shared node takes its pitch from the target direction when that is valid.
                // Otherwise the aim drives both yaw and pitch.
                if (m_updateBothAnglesSimultaneously)
                {
                    float angle = 0.0f;
                    if (isTargettingDirectionValid)
                    {
                        UpdateBothRotations(ref aimingDirection, ref targettingDirection, out angle);
                    }
                    else
                    {
                        UpdateBothRotations(ref aimingDirection, ref aimingDirection, out angle);
                    }
                    if (m_projectileSystemAsset.RotationShootingThresholdAngle > 0.0f)
                    {
                        isShootingAngleValid = Mathf.Abs(angle) <= m_projectileSystemAsset.RotationShootingThresholdAngle;
                    }
                }
                else
                {
                    // With separate nodes, yaw follows the blended aim, while pitch follows the
                    // raw target direction when there is one.
                    if (m_horizontallyRotatingNode != null)
                    {
                        float angle;
                        UpdateHorizontalRotation(ref aimingDirection, out angle);
                        if (m_projectileSystemAsset.RotationShootingThresholdAngle > 0.0f)
                        {
                            isShootingAngleValid = Mathf.Abs(angle) <= m_projectileSystemAsset.RotationShootingThresholdAngle;
                        }
                    }
                    if (m_verticallyRotatingNode != null)
                    {
                        if (isTargettingDirectionValid)
                        {
                            UpdateVerticalRotation(ref targettingDirection);
                        }
                        else
                        {
                            UpdateVerticalRotation(ref aimingDirection);
                        }
                    }
                }
            }
            else if (m_projectileSystemAsset.RecentreSpeed > 0.0f)
            {
                if (m_horizontallyRotatingNode != null)
                {
                    var idealRotation = m_horizontallyRotatingNode.InitialLocalTransform.Rotation;
                    // Eases back toward the initial rotation at RecentreSpeed using
                    // Time.deltaTime. The yaw is then read back from the new forward vector, so
                    // later rate-limited turning starts from the node's actual pose.
                    var newRotation = Tween.FramerateCompensatedTween(m_horizontallyRotatingNode.Transform.localRotation, idealRotation, m_projectileSystemAsset.RecentreSpeed, Time.deltaTime);
                    m_horizontallyRotatingNode.Transform.localRotation = newRotation;
                    m_horizontalAngle = VectorUtils.AngleOfVectorInZXPlane(newRotation * Vector3.forward);
                }
                if (m_verticallyRotatingNode != null)
                {

                    var idealRotation = m_verticallyRotatingNode.InitialLocalTransform.Rotation;
                    // The vertical node's rest pose includes the default downward pitch.
                    idealRotation = idealRotation * m_defaultDownRotation;
                    m_verticallyRotatingNode.Transform.localRotation = Tween.FramerateCompensatedTween(m_verticallyRotatingNode.Transform.localRotation, idealRotation, m_projectileSystemAsset.RecentreSpeed, Time.deltaTime);
                }
            }
            else
            {
                // When RecentreSpeed is zero or negative, the nodes snap straight to their rest
                // pose.
                if (m_horizontallyRotatingNode != null)
                {
                    var idealRotation = m_horizontallyRotatingNode.InitialLocalTransform.Rotation;
                    m_horizontallyRotatingNode.Transform.localRotation = idealRotation;

                    m_horizontalAngle = 0.0f;
                }
                if (m_verticallyRotatingNode != null)
                {
                    var idealRotation = m_verticallyRotatingNode.InitialLocalTransform.Rotation;
                    idealRotation = idealRotation * m_defaultDownRotation;
                    m_verticallyRotatingNode.Transform.localRotation = idealRotation;
                }
            }
        }

        /// <summary>
        /// Moves the desired direction into the parent's space and flattens it onto the horizontal
        /// plane before computing yaw.
        /// </summary>
        protected void UpdateHorizontalRotation(ref Vector3 desiredDirection, out float angleToTarget)
        {
            var worldToParent = Quaternion.Inverse(m_horizontallyRotatingNodeParent.rotation);

            Vector3 aimDirectionInParentLocalSpace = worldToParent * desiredDirection;

            aimDirectionInParentLocalSpace = VectorUtils.ProjectVectorOnPlane(aimDirectionInParentLocalSpace, Vector3.up);

            // Rate-limited turn. The step is MaxTurretRotationSpeed times
            // Engine.GameTime.DeltaTime, so 90 degrees per second over a 0.02 second frame allows
            // 1.8 degrees. The target angle is first expressed relative to the current yaw and
            // then clamped to within that step.
            if (m_projectileSystemAsset.MaxTurretRotationSpeed > 0.0f)
            {
                float angleTo = VectorUtils.AngleOfVectorInZXPlane(aimDirectionInParentLocalSpace);

                float desiredAngle = angleTo.CenterAround(m_horizontalAngle, 360.0f);

                var increment = m_projectileSystemAsset.MaxTurretRotationSpeed * Engine.GameTime.DeltaTime;

                desiredAngle = Mathf.Clamp(desiredAngle, m_horizontalAngle - increment, m_horizontalAngle + increment);

                // Yaw still left to turn after this frame's step. It feeds the shooting threshold
                // check.
                angleToTarget = Mathf.Abs(desiredAngle - angleTo.CenterAround(desiredAngle, 360.0f));

                // Wrapped back into 0 to 360 so the stored yaw does not grow across full turns.
                m_horizontalAngle = desiredAngle.Mod(360.0f);

                m_horizontallyRotatingNode.Transform.localRotation = Quaternion.Euler(0.0f, m_horizontalAngle, 0.0f);
            }
            else
            {
                // Without a speed limit the node faces the flattened direction at once and reports
                // nothing left to turn.
                m_horizontallyRotatingNode.Transform.localRotation = Quaternion.LookRotation(aimDirectionInParentLocalSpace);
                angleToTarget = 0.0f;
            }
        }

        /// <summary>
        /// Sets pitch from the elevation of the desired direction in the parent's space. The node
        /// gets only an X rotation, so any yaw or roll of its own is replaced.
        /// </summary>
        protected void UpdateVerticalRotation(ref Vector3 desiredDirection)
        {
            var worldToParent = Quaternion.Inverse(m_verticallyRotatingNodeParent.rotation);

            Vector3 aimDirectionInParentLocalSpace = worldToParent * desiredDirection;

            float mag = Mathf.Sqrt(aimDirectionInParentLocalSpace.x * aimDirectionInParentLocalSpace.x + aimDirectionInParentLocalSpace.z * aimDirectionInParentLocalSpace.z);

            // y is negated because a positive X rotation tips down. For example, a local direction
            // (0,-1,1) has horizontal length 1 and gives atan2(1,1), which is 45 degrees downward.
            float angle = Mathf.Atan2(-aimDirectionInParentLocalSpace.y, mag);

            m_verticallyRotatingNode.Transform.localRotation = Quaternion.Euler(angle * Mathf.Rad2Deg, 0.0f, 0.0f);
        }

        /// <summary>
        /// Single-node version. Yaw rot0 is found as in UpdateHorizontalRotation, pitch rot1 is
        /// then measured in the parent frame turned by rot0, and the node gets rot0 followed by
        /// rot1.
        /// </summary>
        protected void UpdateBothRotations(ref Vector3 desiredDirectionHorizontal, ref Vector3 desiredDirectionVertical, out float angleToTarget)
        {
            var nodeParentRot = m_horizontallyRotatingNodeParent.rotation;

            var rot0 = Quaternion.identity;
            {
                var worldToParent = Quaternion.Inverse(nodeParentRot);

                Vector3 aimDirectionInParentLocalSpace = worldToParent * desiredDirectionHorizontal;

                aimDirectionInParentLocalSpace = VectorUtils.ProjectVectorOnPlane(aimDirectionInParentLocalSpace, Vector3.up);

                if (m_projectileSystemAsset.MaxTurretRotationSpeed > 0.0f)
                {
                    float angleTo = VectorUtils.AngleOfVectorInZXPlane(aimDirectionInParentLocalSpace);

                    float desiredAngle = angleTo.CenterAround(m_horizontalAngle, 360.0f);

                    var increment = m_projectileSystemAsset.MaxTurretRotationSpeed * Engine.GameTime.DeltaTime;

                    desiredAngle = Mathf.Clamp(desiredAngle, m_horizontalAngle - increment, m_horizontalAngle + increment);

                    angleToTarget = Mathf.Abs(desiredAngle - angleTo.CenterAround(desiredAngle, 360.0f));

                    m_horizontalAngle = desiredAngle.Mod(360.0f);

                    rot0 = Quaternion.Euler(0.0f, m_horizontalAngle, 0.0f);
                }
                else
                {
                    rot0 = Quaternion.LookRotation(aimDirectionInParentLocalSpace);

                    angleToTarget = 0.0f;
                }
            }
            Quaternion rot1;
            {
                // Pitch is measured in the frame after the yaw step, which matches how rot1 is
                // applied after rot0.
                var realParentWorld = nodeParentRot * rot0;
                var worldToParent = Quaternion.Inverse(realParentWorld);

                Vector3 aimDirectionInParentLocalSpace = worldToParent * desiredDirectionVertical;

                float mag = Mathf.Sqrt(aimDirectionInParentLocalSpace.x * aimDirectionInParentLocalSpace.x + aimDirectionInParentLocalSpace.z * aimDirectionInParentLocalSpace.z);

                float angle = Mathf.Atan2(-aimDirectionInParentLocalSpace.y, mag);

                rot1 = Quaternion.Euler(angle * Mathf.Rad2Deg, 0.0f, 0.0f);
            }
            m_horizontallyRotatingNode.Transform.localRotation = rot0 * rot1;
        }

        /// <summary>
        /// Returns null for null input, and returns the node itself when it has no Animator.
        /// </summary>
        protected ModelNode FixNodeIfAnimated(ModelNode modelNode, string newNodeName)
        {
            if (modelNode == null)
                return null;

            var animator = modelNode.GetComponent<Animator>();
            if (animator != null)
            {
                // An animated node gets a new parent named newNodeName at its old place in the
                // hierarchy. Both reparentings keep local values, so the wrapper sits at identity
                // and the node keeps its pose. Turret rotation then goes to the wrapper, and the
                // node's initial transform is refreshed for its new parent.
                var fixedNodeGameObject = new GameObject(newNodeName);
                fixedNodeGameObject.transform.SetParent(modelNode.Transform.parent, false);
                modelNode.Transform.SetParent(fixedNodeGameObject.transform, false);
                modelNode.RefreshInitialTransform();

                return fixedNodeGameObject.AddComponent<ModelNode>();
            }
            else
            {
                return modelNode;
            }
        }
    }
}
