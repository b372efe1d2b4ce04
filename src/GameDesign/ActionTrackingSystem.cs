namespace GameDesign
{
    /// <summary>
    /// What the action-tracking components record of one entrant's actions against another, for
    /// the blame and assist rules.
    /// </summary>
    public static class ActionTrackingSystem
    {
        public enum ActionType
        {
            /// <summary>
            /// The actor applied a state to one of the victim's objects.
            /// </summary>
            DamageAssist,
        }
    }
}
