/*
 * Turns physics collision between two selected objects off or on. Both selectors are resolved from
 * the context, and only when both give an object does it call Physics.IgnoreCollision for every
 * pairing of the first object's colliders with the second's, passing true or false according to
 * the chosen action.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    public class GDActionIgnoreCollisions : GDPhysicalAction
    {
       
        private enum EAction
        {
            IgnoreCollisions,
            RestoreCollisions
        }

        [SerializeField]
        private GDObjectSelectorSingle m_betweenObject;

        [SerializeField]
        private GDObjectSelectorSingle m_andObject = GDObjectSelectorSingle.CurrentAggressor;


        [SerializeField]
        private EAction m_action = EAction.IgnoreCollisions;


        public override void Execute(ref GDContext context)
        {
            GDObject betweenObject = context.SelectObject(m_betweenObject);
            GDObject andObject = context.SelectObject(m_andObject);


            // If either selector gives null, nothing is changed.
            if (betweenObject != null && andObject != null)
            {
                bool ignore = (m_action == EAction.IgnoreCollisions);

                //Loop over all the colliders

                for (int i = 0, collidersAmount = betweenObject.Colliders.Length; i < collidersAmount; i++)
                {
                    Collider betweenCollider = betweenObject.Colliders[i];

                    for (int j = 0, othersCollidersAmount = andObject.Colliders.Length; j < othersCollidersAmount; j++)
                    {
                        Collider andCollider = andObject.Colliders[j];

                        // Each pair is set on its own, so 3 colliders against 2 makes 6 calls.
                        Physics.IgnoreCollision(betweenCollider, andCollider, ignore);
                    }
                }
            }
        }
    }
}
