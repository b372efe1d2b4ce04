using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// Finds the live objects inside a shape.
    /// </summary>
    public static class GDObjectFinder
    {
        /// <summary>
        /// Adds to results each active object of one of the types whose cached position is inside the
        /// shape and which passes the filter, if any, against the reference.
        /// </summary>
        public static void FindObjectsInShape(List<GDObject> results, GDShape shape, GDObjectType objectTypes, GDObjectFilter filter, GDObject reference)
        {
            List<GDObject> objects = GDModule.Instance().Objects;
            for (int i = 0; i < objects.Count; ++i)
            {
                GDObject obj = objects[i];
                if ((obj.GetObjectType() & objectTypes) != 0
                    && obj.Status == GDObjectStatus.Active
                    && obj.gameObject.activeInHierarchy
                    && shape.ContainsPoint(obj.CachedPosition)
                    && (filter == null || filter.TestObject(obj, reference)))
                {
                    results.Add(obj);
                }
            }
        }

        public static void FindVehiclesInShape(List<GDObject> results, GDShape shape, GDObjectFilter filter, GDObject reference)
        {
            FindObjectsInShape(results, shape, GDObjectType.Vehicle, filter, reference);
        }
    }
}
