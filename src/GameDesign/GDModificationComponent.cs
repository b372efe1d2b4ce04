using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// The modifications held on an object. Each actor's hold on a modification is reference
    /// counted: the modification is on while any actor holds it, and its value is the one of the
    /// actor that took hold of it last.
    /// </summary>
    public class GDModificationComponent : GDComponent
    {
        /// <summary>
        /// One actor's hold on a modification.
        /// </summary>
        private class Hold
        {
            public IGDModificationActor Actor;
            public int Count;
            public float Value;
        }

        private readonly Dictionary<GDModification, List<Hold>> m_holds = new Dictionary<GDModification, List<Hold>>();

        /// <summary>
        /// Takes one more hold of the modification for the actor. A first hold starts with the
        /// modification's default value and becomes the one whose value counts.
        /// </summary>
        public void EnableModification(GDModification modification, IGDModificationActor actor)
        {
            List<Hold> holds = GetHolds(modification);
            Hold hold = FindHold(holds, actor);
            if (hold == null)
            {
                hold = new Hold { Actor = actor, Value = GDModificationSetup.GetDefaultValue(modification) };
                holds.Add(hold);
            }
            ++hold.Count;
        }

        /// <summary>
        /// Gives back one hold of the actor; the actor lets go when none is left.
        /// </summary>
        public void DisableModification(GDModification modification, IGDModificationActor actor)
        {
            List<Hold> holds = GetHolds(modification);
            Hold hold = FindHold(holds, actor);
            if (hold != null && --hold.Count <= 0)
            {
                holds.Remove(hold);
            }
        }

        /// <summary>
        /// Sets the value of the actor's hold; nothing when the actor does not hold the modification.
        /// </summary>
        public void SetModificationValue(GDModification modification, float value, IGDModificationActor actor)
        {
            Hold hold = FindHold(GetHolds(modification), actor);
            if (hold != null)
            {
                hold.Value = value;
            }
        }

        public bool IsEnabled(GDModification modification)
        {
            return GetHolds(modification).Count > 0;
        }

        /// <summary>
        /// Whether any actor holds the modification; the value is the last holder's, or the default
        /// value when none holds it.
        /// </summary>
        public bool IsEnabled(GDModification modification, out float value)
        {
            List<Hold> holds = GetHolds(modification);
            if (holds.Count == 0)
            {
                value = GDModificationSetup.GetDefaultValue(modification);
                return false;
            }
            value = holds[holds.Count - 1].Value;
            return true;
        }

        private List<Hold> GetHolds(GDModification modification)
        {
            List<Hold> holds;
            if (!m_holds.TryGetValue(modification, out holds))
            {
                holds = new List<Hold>();
                m_holds.Add(modification, holds);
            }
            return holds;
        }

        private static Hold FindHold(List<Hold> holds, IGDModificationActor actor)
        {
            for (int i = 0; i < holds.Count; ++i)
            {
                if (holds[i].Actor == actor)
                {
                    return holds[i];
                }
            }
            return null;
        }
    }
}
