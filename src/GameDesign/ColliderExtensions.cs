using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Finds the game-design object that a collider belongs to.
    /// </summary>
    public static class ColliderExtensions
    {
        /// <summary>
        /// The GDObject on the collider's object or the nearest of its parents, or null.
        /// </summary>
        public static GDObject GetGDObject(this Collider collider)
        {
            for (Transform t = collider.transform; t != null; t = t.parent)
            {
                GDObject obj = t.GetComponent<GDObject>();
                if (obj != null)
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// The GDObject on the collider's object or the nearest of its parents, or null.
        /// isOtherOwner is true when that object is carried by another one (a GDObject further up
        /// the hierarchy, as a deployable stuck on a vehicle).
        /// </summary>
        public static GDObject GetGDObject(this Collider collider, out bool isOtherOwner)
        {
            GDObject obj = collider.GetGDObject();
            isOtherOwner = false;
            for (Transform t = obj != null ? obj.transform.parent : null; t != null && !isOtherOwner; t = t.parent)
            {
                isOtherOwner = t.GetComponent<GDObject>() != null;
            }
            return obj;
        }
    }
}
