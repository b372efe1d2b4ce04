// Stand-in for the Unity engine: Physics queries, computed against the colliders present, and a physics step
// that only moves rigidbodies by their velocity and reports overlaps (no forces, no collision response).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Whether a query hits trigger colliders. UseGlobal hits them, Unity's default.</summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    /// <summary>
    /// Scene queries over every enabled collider on an active object.
    /// </summary>
    public static class Physics
    {
        private static readonly HashSet<KeyValuePair<Collider, Collider>> s_ignoredPairs = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// The scene's gravity, for the game's own ballistic maths (the step does not apply it).
        /// </summary>
        public static Vector3 gravity { get; set; } = new Vector3(0.0f, -9.81f, 0.0f);

        /// <summary>
        /// Makes the two colliders pass through each other, or collide again.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            s_ignoredPairs.Remove(new KeyValuePair<Collider, Collider>(collider2, collider1));
            if (ignore)
            {
                s_ignoredPairs.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
            else
            {
                s_ignoredPairs.Remove(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return s_ignoredPairs.Contains(new KeyValuePair<Collider, Collider>(collider1, collider2))
                || s_ignoredPairs.Contains(new KeyValuePair<Collider, Collider>(collider2, collider1));
        }

        /// <summary>
        /// The nearest hit within maxDistance on the colliders whose layer is in layerMask
        /// (triggers skipped when queryTriggerInteraction is Ignore).
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            Ray ray = new Ray(origin, direction);
            foreach (GameObject go in FrameLoop.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    {
                        continue;
                    }
                    RaycastHit hit;
                    if (collider.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return RaycastNonAlloc(origin, direction, results, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>
        /// Every collider the ray enters within maxDistance, one hit each, up to the buffer's length
        /// (in no particular order); the number of hits is returned.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            Ray ray = new Ray(origin, direction);
            foreach (Collider collider in QueriedColliders(layerMask, queryTriggerInteraction))
            {
                RaycastHit hit;
                if (count < results.Length && collider.Raycast(ray, out hit, maxDistance))
                {
                    results[count++] = hit;
                }
            }
            return count;
        }

        /// <summary>
        /// Every collider that a sphere of that radius, swept from origin along direction over
        /// maxDistance, touches, up to the buffer's length (in no particular order). As in Unity, a
        /// collider the sphere already overlaps at the origin gives a hit at distance 0 with a zero
        /// point and the normal against the direction.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int count = 0;
            Vector3 unitDirection = direction.normalized;
            foreach (Collider collider in QueriedColliders(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                if (count == results.Length)
                {
                    break;
                }
                if (Gap(collider, origin) <= radius)
                {
                    results[count++] = new RaycastHit(Vector3.zero, -unitDirection, 0.0f, collider);
                    continue;
                }
                // The gap between the moving centre and a convex shape is convex along the line: its
                // least value is found by ternary search, then the first touch by bisection before it.
                float low = 0.0f;
                float high = maxDistance;
                for (int i = 0; i < 100; i++)
                {
                    float third = (high - low) / 3.0f;
                    if (Gap(collider, origin + unitDirection * (low + third)) <= Gap(collider, origin + unitDirection * (high - third)))
                    {
                        high -= third;
                    }
                    else
                    {
                        low += third;
                    }
                }
                float nearest = (low + high) * 0.5f;
                if (Gap(collider, origin + unitDirection * nearest) > radius)
                {
                    continue;
                }
                low = 0.0f;
                high = nearest;
                for (int i = 0; i < 60; i++)
                {
                    float middle = (low + high) * 0.5f;
                    if (Gap(collider, origin + unitDirection * middle) <= radius)
                    {
                        high = middle;
                    }
                    else
                    {
                        low = middle;
                    }
                }
                Vector3 centre = origin + unitDirection * high;
                Vector3 point = collider.ClosestPoint(centre);
                results[count++] = new RaycastHit(point, (centre - point).normalized, high, collider);
            }
            return count;
        }

        /// <summary>
        /// The colliders that a sphere of that radius touches or holds, up to the buffer's length (in
        /// no particular order); the number found is returned.
        /// </summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            foreach (Collider collider in QueriedColliders(layerMask, queryTriggerInteraction))
            {
                if (count == results.Length)
                {
                    break;
                }
                if (Gap(collider, position) <= radius)
                {
                    results[count++] = collider;
                }
            }
            return count;
        }

        /// <summary>
        /// The distance from the point to the collider's shape (0 inside it).
        /// </summary>
        private static float Gap(Collider collider, Vector3 point)
        {
            return (collider.ClosestPoint(point) - point).magnitude;
        }

        /// <summary>
        /// The enabled colliders of the active objects whose layer is in the mask (triggers skipped
        /// when queryTriggerInteraction is Ignore).
        /// </summary>
        private static List<Collider> QueriedColliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in FrameLoop.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    if (collider.enabled && !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                    {
                        colliders.Add(collider);
                    }
                }
            }
            return colliders;
        }

        private static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// The physics step after FixedUpdate. Each rigidbody that is not kinematic moves by its
        /// velocity over the step (no gravity, drag or collision response). Then each pair of
        /// enabled colliders with a rigidbody between them that overlap (a sphere against a sphere
        /// or a box; two boxes are not tested) gets OnTriggerEnter, OnTriggerStay while it lasts and
        /// OnTriggerExit when either is a trigger, else OnCollisionEnter when they start to touch and
        /// OnCollisionStay while they touch.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            List<GameObject> objects = FrameLoop.Objects();
            foreach (GameObject go in objects)
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body != null && !body.isKinematic && go.activeInHierarchy)
                {
                    go.transform.position += body.velocity * deltaTime;
                }
            }
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in objects)
            {
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    if (collider.enabled && go.activeInHierarchy)
                    {
                        colliders.Add(collider);
                        bodies.Add(collider.AttachedRigidbody());
                    }
                }
            }

            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    Rigidbody bodyA = bodies[i];
                    Rigidbody bodyB = bodies[j];
                    if (bodyA == bodyB || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || GetIgnoreCollision(a, b))
                    {
                        continue;
                    }
                    Vector3 point;
                    Vector3 normal;
                    if (!Touch(a, b, out point, out normal))
                    {
                        continue;
                    }
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    touching.Add(pair);
                    bool touched = s_touching.Contains(pair);
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendContact(a, touched ? "OnTriggerStay" : "OnTriggerEnter", b);
                        SendContact(b, touched ? "OnTriggerStay" : "OnTriggerEnter", a);
                    }
                    else
                    {
                        Vector3 velocityA = bodyA != null ? bodyA.velocity : Vector3.zero;
                        Vector3 velocityB = bodyB != null ? bodyB.velocity : Vector3.zero;
                        string message = touched ? "OnCollisionStay" : "OnCollisionEnter";
                        SendContact(a, message, new Collision(b, new ContactPoint[] { new ContactPoint(point, normal) }, velocityA - velocityB));
                        SendContact(b, message, new Collision(a, new ContactPoint[] { new ContactPoint(point, -normal) }, velocityB - velocityA));
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_touching)
            {
                if (!touching.Contains(pair) && pair.Key && pair.Value && (pair.Key.isTrigger || pair.Value.isTrigger))
                {
                    SendContact(pair.Key, "OnTriggerExit", pair.Value);
                    SendContact(pair.Value, "OnTriggerExit", pair.Key);
                }
            }
            s_touching = touching;
        }

        /// <summary>
        /// Whether the shapes overlap, with the contact point and the normal from b toward a.
        /// </summary>
        private static bool Touch(Collider a, Collider b, out Vector3 point, out Vector3 normal)
        {
            if (a is SphereCollider)
            {
                return SphereTouch((SphereCollider)a, b, out point, out normal);
            }
            if (b is SphereCollider)
            {
                bool touch = SphereTouch((SphereCollider)b, a, out point, out normal);
                normal = -normal;
                return touch;
            }
            point = Vector3.zero;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>
        /// The point of other nearest to the sphere's centre lies inside the sphere; the normal goes
        /// from that point to the centre (from other's centre when the sphere's centre is inside it).
        /// </summary>
        private static bool SphereTouch(SphereCollider sphere, Collider other, out Vector3 point, out Vector3 normal)
        {
            Vector3 centre = sphere.WorldCenter;
            float radius = sphere.WorldRadius;
            point = other.ClosestPoint(centre);
            Vector3 away = centre - point;
            if (away.sqrMagnitude >= radius * radius)
            {
                normal = Vector3.zero;
                return false;
            }
            if (away.sqrMagnitude == 0.0f)
            {
                away = centre - other.transform.position;
            }
            normal = away.sqrMagnitude > 0.0f ? away.normalized : Vector3.up;
            return true;
        }

        /// <summary>
        /// The message for the collider's scripts, and for those of its rigidbody's object when that
        /// is another object.
        /// </summary>
        private static void SendContact(Collider collider, string message, object argument)
        {
            Rigidbody body = collider.AttachedRigidbody();
            SendToObject(collider.gameObject, message, argument);
            if (body != null && body.gameObject != collider.gameObject)
            {
                SendToObject(body.gameObject, message, argument);
            }
        }

        private static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.m_awoken && !mb.m_destroyed)
                {
                    mb.SendMessageToSelf(message, argument);
                }
            }
        }
    }
}
