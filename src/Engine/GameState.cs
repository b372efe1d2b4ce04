namespace Engine
{
    /// <summary>
    /// A state of the whole game (the front end, a level), run by the game state manager.
    /// </summary>
    public abstract class GameState
    {
        /// <summary>
        /// True while a level is being played.
        /// </summary>
        public virtual bool InGame()
        {
            return false;
        }

        /// <summary>
        /// Called when the state becomes the current one.
        /// </summary>
        public virtual void Activate()
        {
        }

        /// <summary>
        /// Called when another state takes over.
        /// </summary>
        public virtual void Deactivate()
        {
        }

        /// <summary>
        /// Called each frame while current.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
