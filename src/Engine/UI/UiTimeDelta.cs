namespace Engine.UI
{
    /// <summary>
    /// The time step the UI systems give their pages each frame.
    /// </summary>
    public struct UiTimeDelta
    {
        public readonly float m_deltaTime;

        public UiTimeDelta(float deltaTime)
        {
            m_deltaTime = deltaTime;
        }
    }
}
