using UnityEngine;
using System.Collections.Generic;

namespace GameDesign
{
    public class GDActionExplosionPush : GDPhysicalAction
    {

        private enum ESourcePosition
        { 
            Object, 
            CurrentPosition
        }

        [SerializeField, Tooltip("The source of the force, used to calculate the force direction.")]
        private ESourcePosition m_sourcePosition;

        [SerializeField, Tooltip("The object to use as the source of the force, if 'Source Position' is selected.")]
        private GDObjectSelectorSingle m_sourceObject;

        [SerializeField, Tooltip("The force the object will be pushed with")]
        private float m_force = 10;

        [SerializeField]
        private float m_upwardsModifier;

        [SerializeField]
        private float m_explosionRadius = 10;

        [SerializeField]
        private GDObjectSelectorAny m_objectToPush = GDObjectSelectorAny.CurrentTarget;


        
        public override void Execute(ref GDContext context)
        {
            List<GDObject> objectsToPush = context.SelectObjects(m_objectToPush);

            GDObject previousCurrentObject = context.CurrentObject;
  
            Vector3 pos = context.CurrentPosition;

            if (m_sourcePosition == ESourcePosition.Object)
            {
                GDObject source = context.SelectObject(m_sourceObject);

                if (source != null)
                {
                    pos = source.CachedCentre;
                }
#if UNITY_EDITOR
                else if (m_LogLevel >= ELogLevel.Error)
                {
                    Debug.LogError("[GDActionExplosionPush] Can't evaluate the direction from specified objects. Defaulting to location.", gameObject);
                }
#endif
            }
            else
            {
                pos = context.CurrentPosition;
            }

            for (int i = 0; i < objectsToPush.Count; i++)
            {
                GDObject targetObject = objectsToPush[i];

                if (targetObject == null)
                {
                    continue;
                }

                GDObjectCategory category = targetObject.GetObjectCategory();

                context.CurrentObject = targetObject;

                if (category == GDObjectCategory.PhysicalObject)
                {

                    targetObject.AddExplosionForce(m_force, pos, m_explosionRadius, m_upwardsModifier, ForceMode.Impulse, ref context);

                }
                else // Dynamic thing object
                {
                    targetObject.AddExplosionForce(m_force, pos, m_explosionRadius, m_upwardsModifier, ForceMode.VelocityChange, ref context);
                }
            }

            context.CurrentObject = previousCurrentObject;

            context.ReleaseSelectedObjects(objectsToPush);
        }
    }
}
