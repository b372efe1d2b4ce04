using UnityEngine;
using System.Collections.Generic;

namespace GameDesign
{
    [System.Serializable]
    public class GDActionTargetVehicles : GDAction
    {

        private enum EPosition
        {
            OnObject,
            CurrentPosition
        }

        [SerializeField, Tooltip("The position to centre the AoE on. 'OnObject' uses the centre of the object specified below, 'Current Position' uses the current position as set in the context.")]
        private EPosition m_position = EPosition.OnObject;

        [SerializeField, Tooltip("The object to centre the lookup AOE on, if OnObjects position is selected.")]
        private GDObjectSelectorSingle m_centerOn;

        [SerializeField, Tooltip("The direction of the AOE. Required if the AOE isn't a sphere.")]
        private GDDirection m_direction;

        [SerializeField, Tooltip("The area that delimits where to look for targets")]
        private GDShape m_AOE = new GDShape();

        [SerializeField, Tooltip("The object to use in the findability tests")]
        private GDObjectSelectorSingle m_referenceObject;

        [SerializeField, Tooltip("Optional filter to filter out relevant targets.")]
        private GDObjectFilter m_filter;

        [SerializeField, Tooltip("Called one time once the targets have been found. 'Targets' is populated with the found targets."), Engine.ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_globalAction = new GDActionArray();

        [SerializeField, Tooltip("Called for each found target. Use 'Current Target' in subsequent actions to access the current target."), Engine.ExtendedArrayColour(0x9BDDDB)]
        private GDActionArray m_actionOnEachTarget = new GDActionArray();

        //MODIFIES CURRENT TARGET
        public override void Execute(ref GDContext context)
        {

            //Store current 'targets'
            //This is so actions *in* this action can work with the right targets without influencing following GDActions
            List<GDObject> previousTargets = context.Targets;

            //Store current target for same reason as above
            GDObject previousTarget = context.CurrentTarget;

            if (m_position == EPosition.OnObject)
            {
                GDObject centerOn = context.SelectObject(m_centerOn);

                if (centerOn != null)
                {
                    //Modify the m_AOE to be at that position and that forward
                    m_AOE.Position = centerOn.CachedPosition;
                    m_AOE.Direction = centerOn.CachedForward;
                }
                else
                {
#if UNITY_EDITOR
                    Debug.LogError("[GDActionTargetVehicles] OnObject has been set as the EPosition but the specified gameobject is null");
#endif
                }
            }
            else
            {
                m_AOE.Position = context.CurrentPosition;

                if (context.CurrentRotation != default(Quaternion))
                {
                    m_AOE.Direction = context.CurrentRotation * Vector3.forward;
                }
            }

            if (m_direction != null)
            {
                bool located = false;

                Vector3 newDirection = m_direction.GetDirection(ref context, out located);

                if (located)
                {
                    m_AOE.Direction = newDirection;
                }
            }
            
            GDModule gdModule = GDModule.Instance();
            List<GDObject> targets = gdModule.AcquireGDObjectList(10);

            GDObject reference = context.SelectObject(m_referenceObject);

            GDObjectFinder.FindVehiclesInShape(targets, m_AOE, null, reference);

            if (m_filter != null)
            {
                m_filter.ApplyFilter(targets, ref context);
            }

            context.Targets = targets;

            m_globalAction.Execute(ref context);

            for (int i = 0; i < targets.Count; i++)
            {
                context.CurrentTarget = targets[i];

                m_actionOnEachTarget.Execute(ref context);
            }

            gdModule.ReleaseGDObjectList(targets);

            context.CurrentTarget = previousTarget;
            context.Targets = previousTargets;
        }

        public override void DebugDraw(ref GDContext context)
        {
            base.DebugDraw(ref context);

            //@HACK - I know this position is gonna be the position of the object that owns this action
            GDObject ownerGDObject = context.SelectObject(m_centerOn);

            if (ownerGDObject != null)
            {
                m_AOE.Position = ownerGDObject.CachedPosition;
                m_AOE.Direction = ownerGDObject.CachedForward;
            }

            m_AOE.Draw();
        }
    }
}
