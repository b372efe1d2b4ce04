namespace GameDesign
{
    /// <summary>
    /// One design event: what raised it, a value, and the entrant it concerns (or null).
    /// </summary>
    public struct GDEvent
    {
        public EventId.ESourceTrigger Trigger;
        public int Value;
        public GDEntrantObject Entrant;
    }
}
