/*
 * Triggers an achievement monitor for the persona that owns each selected object. Objects with no
 * owner, or whose owner has no persona, are skipped. The optional bespoke achievement's reference
 * name is passed along, or null when none is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    public class GDActionTriggerAchievement : GDAction
    {
        [SerializeField]
        private Engine.Achievements.AchievementMonitor m_monitorToTrigger;

        [SerializeField]
        private Engine.AssetReference m_bespokeAchievement;

        [SerializeField]
        private GDObjectSelectorAny m_onObject;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_onObject);

            string bespokeAchievementName = (m_bespokeAchievement != null) ? m_bespokeAchievement.ReferenceName : null;

            for (int i = 0; i < targets.Count; i++)
            {
                GDObject target = targets[i];

                GDEntrantObject owner;
                Player.Persona persona;

                if ((owner = target.Context.Owner) != null && (persona = owner.Persona) != null)
                {
                    // The same monitor and name go to every persona, so two targets that share a
                    // persona trigger it twice.
                    Engine.Achievements.AchievementSystem.Instance().Trigger(persona, m_monitorToTrigger, 0, bespokeAchievementName);
                }
            }

            context.ReleaseSelectedObjects(targets);
        }
    }
}
